/*
 * Runs the agent through one session: start with a fixed list of settings, switch user and groups,
 * report mobile status, then create, dial up and hang up a VPN entry before stopping.
 */
using System;
using elviNo;

// Does what a calling program does with the agent, printing each value returned.
using (var agent = new lanleVoSecurityAgent())
{
    bool started = agent.start("1.0", "203.0.113.7", 1, 1, "/etc/ssl/certs", "/etc/ssl/ca.pem", "block.example.com",
        "desk-01", "hid-01", "alice", "staff", "gateway.example.com", 8080, 8443, "key-01", 1,
        1, 500, 30, 1, 0, 0, 1, 1,
        0, 0, "localhost", 9080, 9443, "local-key", 1, 0, "service", 0, 2, 1, "10.0.0.0/8", "*.example.org", 0);
    Console.WriteLine($"start: {started}");
    agent.setUsername("bob");
    agent.setGroups("staff,admins");
    agent.userSessionChanged();
    agent.updateMobileStatus(1);
    agent.createVpnEntry("office", "vpn.example.com", "bob", "secret", 1);
    Console.WriteLine($"dial up: {agent.dialVpnEntry("office", 1)}");
    Console.WriteLine($"active: {agent.isVpnEntryActive("office")}");
    // A second argument of 1 dials up and 0 hangs up, which the two active checks around it show.
    Console.WriteLine($"hang up: {agent.dialVpnEntry("office", 0)}");
    Console.WriteLine($"active: {agent.isVpnEntryActive("office")}");
    agent.stop();
}
