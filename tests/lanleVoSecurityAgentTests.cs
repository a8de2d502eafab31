/*
 * Checks that each wrapper call reaches the agent by reading the lines it appends to veldezo.log.
 * Logged isolates the lines one batch of calls adds, and WithoutHandle drops the handle so lines
 * can be compared as fixed text. Further tests cover the VPN dial state and what happens after a
 * double Dispose.
 */
using System;
using System.IO;
using System.Linq;
using elviNo;
using Xunit;

namespace elviNo.Tests
{
    /// <summary>
    /// One class, so the tests take the stand-in's veldezo.log in turn. Each log line is the call's
    /// name, the handle and the values it received.
    /// </summary>
    public class lanleVoSecurityAgentTests
    {
        /// <summary>
        /// Counts the existing lines first, so only lines appended by the calls are returned. A
        /// missing file counts as zero lines.
        /// </summary>
        private static string[] Logged(Action calls)
        {
            int before = File.Exists("veldezo.log") ? File.ReadAllLines("veldezo.log").Length : 0;
            calls();
            return File.ReadAllLines("veldezo.log").Skip(before).ToArray();
        }

        private static string WithoutHandle(string line)
        {
            // Removes field 1, the handle, so "updateUsername H bob" becomes "updateUsername bob".
            return string.Join(" ", line.Split(' ').Where((field, i) => i != 1));
        }

        // Each setting holds its own position, so a swap shows in the log.
        private static bool StartWithNumberedSettings(lanleVoSecurityAgent agent)
        {
            // Setting n is either n or "s" plus n, for all 39 settings, so the logged order can be
            // checked against 1 to 39.
            return agent.start("s1", "s2", 3, 4, "s5", "s6", "s7", "s8", "s9", "s10", "s11", "s12", 13, 14, "s15", 16,
                17, 18, 19, 20, 21, 22, 23, 24, 25, 26, "s27", 28, 29, "s30", 31, 32, "s33", 34, 35, 36, "s37", "s38", 39);
        }

        [Fact]
        public void StartPassesEachSettingInItsPlaceAndStopReachesTheAgent()
        {
            using var agent = new lanleVoSecurityAgent();
            bool started = false;
            string[] lines = Logged(() => { started = StartWithNumberedSettings(agent); agent.stop(); });

            Assert.True(started);
            string[] start = WithoutHandle(lines[0]).Split(' ');
            Assert.Equal("start", start[0]);
            // TrimStart('s') turns "s12" and 12 into the same "12", so this passes only if every
            // value sits at its own position.
            Assert.Equal(Enumerable.Range(1, 39).Select(i => i.ToString()), start.Skip(1).Select(value => value.TrimStart('s')));
            Assert.Equal("stop", WithoutHandle(lines[1]));
        }

        [Fact]
        public void UserChangesReachTheAgent()
        {
            using var agent = new lanleVoSecurityAgent();
            string[] lines = Logged(() => { agent.setUsername("bob"); agent.setGroups("staff,admins"); agent.userSessionChanged(); });

            Assert.Equal(new[] { "updateUsername bob", "updateGroups staff,admins", "userSessionSwitched" }, lines.Select(WithoutHandle));
        }

        [Fact]
        public void MobileStatusReachesTheAgent()
        {
            using var agent = new lanleVoSecurityAgent();
            string[] lines = Logged(() => agent.updateMobileStatus(1));

            Assert.Equal(new[] { "updateMobileStatus 1" }, lines.Select(WithoutHandle));
        }

        [Fact]
        public void VpnEntryDialsUpAndDown()
        {
            using var agent = new lanleVoSecurityAgent();
            agent.createVpnEntry("office", "vpn.example.com", "bob", "secret", 1);

            Assert.Equal(0, agent.dialVpnEntry("office", 1));
            Assert.Equal(1, agent.isVpnEntryActive("office"));
            Assert.Equal(0, agent.dialVpnEntry("office", 0));
            Assert.Equal(0, agent.isVpnEntryActive("office"));
            // An entry that was never created gives a nonzero result.
            Assert.NotEqual(0, agent.dialVpnEntry("home", 1));
        }

        [Fact]
        public void DisposeTwiceReleasesOnceAndLaterCallsPassTheZeroHandle()
        {
            var agent = new lanleVoSecurityAgent();
            bool started = true;
            string[] lines = Logged(() => { agent.Dispose(); agent.Dispose(); started = StartWithNumberedSettings(agent); });

            // Exactly one release line shows that the second Dispose did nothing.
            Assert.Single(lines, line => line.StartsWith("DisposeSecurityAgent "));
            // After Dispose the handle is logged as "(nil)", yet the call still reaches the agent
            // and start returns false.
            Assert.StartsWith("start (nil) ", lines.Last());
            Assert.False(started);
        }
    }
}
