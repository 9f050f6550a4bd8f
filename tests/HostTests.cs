/*
 * Runs SkinManager the way Program.Start does, with Key=Value settings and a ParameterServer, then
 * selects palettes on that server and checks the colours, skin file names and OnSkinChanged counts
 * that follow. Parallel runs are off for the whole assembly because one test swaps Console.Out,
 * which every thread shares.
 */
using System;
using System.Drawing;
using System.IO;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.ScreenManagement.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lornevia.ScreenManagement.Tests
{
    /// <summary>
    /// SkinManager driven as the stand-in host drives it, with the host's storage and services.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with an empty server and
        /// no selected palette.
        /// </summary>
        readonly ParameterServer _parameterServer = new ParameterServer();

        SkinManager Start(params string[] args)
        {
            return Program.Start(args, _parameterServer);
        }

        /// <summary>
        /// SetValue calls the subscribers before it returns, so whatever they change has happened
        /// by the time the asserts run.
        /// </summary>
        void SelectPalette(object palette)
        {
            _parameterServer.SetValue(PaletteManager.SelectedPalette, palette);
        }

        class SkinUser : ISkinUser
        {
            public int Changes;

            public void OnSkinChanged(object sender, EventArgs e)
            {
                Changes++;
            }
        }

        [Fact]
        public void PaletteChangeReloadsTheSkinAndTellsEachSkinUserOnce()
        {
            SkinManager manager = Start("SkinVersion=2006");
            SkinUser user = new SkinUser();
            manager.Advice(user);

            SelectPalette("Day White");

            Assert.Equal(Color.FromArgb(230, 230, 230), manager.L1BackgroundColor);
            // Day White is 0xF0FFFF as a COLORREF 0x00BBGGRR, so R=FF, G=FF, B=F0 gives (255, 255,
            // 240); ToArgb compares only the value, not how the Color was made.
            Assert.Equal(Color.FromArgb(255, 255, 240).ToArgb(), manager.BackgroundColor.ToArgb());
            Assert.Equal(1, user.Changes);

            // Once unadvised, the user must not be told again, so its count stays at 1 while the
            // Dusk selection still changes the manager.
            manager.UnAdvice(user);
            SelectPalette("Dusk");

            Assert.Equal(Color.FromArgb(32, 32, 32), manager.L1BackgroundColor);
            // Dusk is 0x001020, read as R=0x20, G=0x10, B=0x00, hence (32, 16, 0).
            Assert.Equal(Color.FromArgb(32, 16, 0).ToArgb(), manager.BackgroundColor.ToArgb());
            Assert.Equal("FrameNight.xaml", manager.CurrentSkinName);
            Assert.Equal("ViewNight.xaml", manager.ViewSkinName);
            Assert.Equal(1, user.Changes);
            manager.Stop();
            manager.ReleaseServices();
        }

        [Fact]
        public void NullPaletteChangesNothingAndAnUnknownOneFallsToDayWhite()
        {
            SkinManager manager = Start("SkinVersion=2006");
            // Night is selected before Advice, so its change is not counted.
            SelectPalette("Night");
            SkinUser user = new SkinUser();
            manager.Advice(user);

            SelectPalette(null);
            Assert.Equal("FrameNight.xaml", manager.CurrentSkinName);
            Assert.Equal(0, user.Changes);

            // Sunset is not in PaletteNames, so GetRgbValues answers 0 for it; the test still
            // expects the Day White files and colours.
            SelectPalette("Sunset");
            Assert.Equal("FrameDayWhite.xaml", manager.CurrentSkinName);
            Assert.Equal("ViewDayWhite.xaml", manager.ViewSkinName);
            Assert.Equal(Color.FromArgb(230, 230, 230), manager.L1BackgroundColor);
        }

        [Fact]
        public void SkinVersion2007LoadsThe07Assembly()
        {
            SkinManager manager = Start("SkinVersion=2007");

            Assert.Equal("2007", manager.SkinVersion);
            Assert.NotNull(manager.GetSkin("Panel"));
            Assert.Contains(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "SkinDayBlack07");
        }

        [Fact]
        public void WithoutSkinVersionTheWpfVersionFailsToTheSinkAndGettersAnswerNull()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // ConsoleSink writes each message as type, a colon and the text to Console.Out, so
            // capturing it shows what reached the sink; finally restores the console even if Start
            // throws.
            Console.SetOut(output);
            SkinManager manager;
            try
            {
                manager = Start();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal("WPF", manager.SkinVersion);
            Assert.StartsWith("Error: Failed in SkinMgr.AcquireServices", output.ToString());
            Assert.Null(manager.GetSkin("Panel"));
            Assert.Null(manager.GetIcon("Alarm"));
        }
    }
}
