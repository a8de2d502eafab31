/* Stand-in for the native veldezo.dll security agent, which can't be had here. It does no gateway,
   SSL or VPN work: it keeps each agent's state in memory and appends one line a call to
   veldezo.log in the working directory, the call's name and each value it received, in order. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct Entry { char *name, *server, *username, *password; int type, active; struct Entry *next; } Entry;
typedef struct { int running, mobile, sessions; char *username, *groups; Entry *entries; } Agent;

static void logCall(const char *format, ...)
{
    va_list args;
    FILE *log = fopen("veldezo.log", "a");
    if (!log) return;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    fputc('\n', log);
    fclose(log);
}

static void replace(char **field, const char *value)
{
    free(*field);
    *field = value ? strdup(value) : NULL;
}

static Entry *findEntry(Agent *agent, const char *name)
{
    Entry *entry;
    for (entry = agent ? agent->entries : NULL; entry; entry = entry->next)
        if (strcmp(entry->name, name) == 0) return entry;
    return NULL;
}

Agent *CreateSecurityAgent(void)
{
    Agent *agent = calloc(1, sizeof(Agent));
    logCall("CreateSecurityAgent %p", (void *)agent);
    return agent;
}

void DisposeSecurityAgent(Agent *agent)
{
    logCall("DisposeSecurityAgent %p", (void *)agent);
    if (!agent) return;
    while (agent->entries)
    {
        Entry *entry = agent->entries;
        agent->entries = entry->next;
        free(entry->name); free(entry->server); free(entry->username); free(entry->password); free(entry);
    }
    free(agent->username);
    free(agent->groups);
    free(agent);
}

int start(Agent *agent, const char *version, const char *outsideNetworkIp, int blockOnCommunicationFailure, int validateSsl, const char *sslCertificateDirectory, const char *sslCaFilePath, const char *blockPageHost,
    const char *computerName, const char *hid, const char *username, const char *groups, const char *gatewayHost, int gatewayPort, int gatewaySslPort, const char *securityKey, int enforceSafeSearch,
    int bypassLocalDestinations, int urlCacheSize, int cacheExpirationMinutes, int enableCleanImageSearch, int useHttpTunneling, int useSslCompatability, int outlook365Bypass, int webExBypass,
    int alwaysLocal, int localSslAgent, const char *localGatewayHost, int localGatewayPort, int localGatewaySslPort, const char *localHostSecurityKey, int useSsl, int enableIpv6, const char *runtimeMode, int computerOverridesUser, int logLevel, int enforceTrafficThroughGateway, const char *additionalGatewaySubnets, const char *additionalProxyBypass, int encryptionRegistration)
{
    logCall("start %p %s %s %d %d %s %s %s %s %s %s %s %s %d %d %s %d %d %d %d %d %d %d %d %d %d %d %s %d %d %s %d %d %s %d %d %d %s %s %d", (void *)agent,
        version, outsideNetworkIp, blockOnCommunicationFailure, validateSsl, sslCertificateDirectory, sslCaFilePath, blockPageHost,
        computerName, hid, username, groups, gatewayHost, gatewayPort, gatewaySslPort, securityKey, enforceSafeSearch,
        bypassLocalDestinations, urlCacheSize, cacheExpirationMinutes, enableCleanImageSearch, useHttpTunneling, useSslCompatability, outlook365Bypass, webExBypass,
        alwaysLocal, localSslAgent, localGatewayHost, localGatewayPort, localGatewaySslPort, localHostSecurityKey, useSsl, enableIpv6, runtimeMode, computerOverridesUser, logLevel, enforceTrafficThroughGateway, additionalGatewaySubnets, additionalProxyBypass, encryptionRegistration);
    if (!agent || agent->running) return 0;
    agent->running = 1;
    return 1;
}

void stop(Agent *agent)
{
    logCall("stop %p", (void *)agent);
    if (agent) agent->running = 0;
}

void userSessionSwitched(Agent *agent)
{
    logCall("userSessionSwitched %p", (void *)agent);
    if (agent) agent->sessions++;
}

void updateMobileStatus(Agent *agent, int isMobile)
{
    logCall("updateMobileStatus %p %d", (void *)agent, isMobile);
    if (agent) agent->mobile = isMobile;
}

void updateUsername(Agent *agent, const char *username)
{
    logCall("updateUsername %p %s", (void *)agent, username);
    if (agent) replace(&agent->username, username);
}

void updateGroups(Agent *agent, const char *groups)
{
    logCall("updateGroups %p %s", (void *)agent, groups);
    if (agent) replace(&agent->groups, groups);
}

void createVpnEntry(Agent *agent, const char *entryName, const char *server, const char *username, const char *password, int type)
{
    Entry *entry;
    logCall("createVpnEntry %p %s %s %s %s %d", (void *)agent, entryName, server, username, password, type);
    if (!agent) return;
    entry = findEntry(agent, entryName);
    if (!entry)
    {
        entry = calloc(1, sizeof(Entry));
        replace(&entry->name, entryName);
        entry->next = agent->entries;
        agent->entries = entry;
    }
    replace(&entry->server, server);
    replace(&entry->username, username);
    replace(&entry->password, password);
    entry->type = type;
    entry->active = 0;
}

/* Returns 0 once the entry is marked up (connect 1) or down (connect 0), -1 for an unknown entry. */
int dialVpnEntry(Agent *agent, const char *entryName, int connect)
{
    Entry *entry = findEntry(agent, entryName);
    logCall("dialVpnEntry %p %s %d", (void *)agent, entryName, connect);
    if (!entry) return -1;
    entry->active = connect != 0;
    return 0;
}

int isVpnEntryActive(Agent *agent, const char *entryName)
{
    Entry *entry = findEntry(agent, entryName);
    logCall("isVpnEntryActive %p %s", (void *)agent, entryName);
    return entry ? entry->active : 0;
}
