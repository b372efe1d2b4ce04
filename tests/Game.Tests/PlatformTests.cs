/*
 * Checks the platform helpers with and without a Steam launch: the token string, the ticket bytes
 * handed to a callback, the platform type and the logged-in user name.
 */
using System;
using Game;
using OnlineServices.Contracts;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests : EngineTest
    {
        [Fact]
        public void ThroughSteamThePlatformGivesTokenTicketAndName()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            BootController.OnInitialSceneLoaded();
            string token = null;
            byte[] ticket = null;

            // The ticket callback runs only after a frame has passed, so the ticket is still null
            // straight after the request.
            PlatformHelpers.GetPlatformToken(t => token = t);
            PlatformHelpers.GetPlatformTokenForEgonet(t => ticket = t);
            Assert.Null(ticket);
            RunFrames(1);

            Assert.Equal(AccountPlatformType.Steam, PlatformHelpers.GetPlatformType());
            // The token is pairs of uppercase hex digits followed by ^^^^true.
            Assert.Matches("^([0-9A-F]{2})+\\^\\^\\^\\^true$", token);
            Assert.NotEmpty(ticket);
            Assert.Equal(Environment.UserName, PlatformHelpers.GetLoggedInUserName());
        }

        [Fact]
        public void WithoutSteamThereIsNoTicketTokenOrName()
        {
            bool answered = false;
            byte[] ticket = new byte[1];
            string token = null;

            // Without Steam the ticket callback runs at once with null, the token holds only the
            // ^^^^true suffix, and no user name is reported.
            PlatformHelpers.GetPlatformTokenForEgonet(t => { answered = true; ticket = t; });
            PlatformHelpers.GetPlatformToken(t => token = t);

            Assert.True(answered);
            Assert.Null(ticket);
            Assert.Equal("^^^^true", token);
            Assert.Equal("", PlatformHelpers.GetLoggedInUserName());
        }
    }
}
