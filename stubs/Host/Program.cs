// Stands in for the host program, which can't be had here: it loads the skin manager, hands it
// its configuration and services, and shows the skins in a window that is a skin user.
using System;
using System.Drawing;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.ScreenManagement.Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ParameterServer parameterServer = new ParameterServer();
            SkinManager skinManager = Start(args, parameterServer);

            Application.Run(new SkinWindow(skinManager, parameterServer));

            skinManager.Stop();
            skinManager.ReleaseServices();
        }

        /// <summary>Creates the skin manager, configures it, hands it its services and starts it.</summary>
        public static SkinManager Start(string[] args, ParameterServer parameterServer)
        {
            SkinManager skinManager = new SkinManager();
            skinManager.LoadConfiguration(new CommandLineStorage(args));
            skinManager.AcquireServices(new RunContext(parameterServer));
            skinManager.Start();
            return skinManager;
        }
    }

    /// <summary>
    /// Shows the background colours, each skin of the skin data in each state with text in its
    /// text skin's colours, and each icon in each state; repaints on each skin change.
    /// </summary>
    public class SkinWindow : Form, ISkinUser
    {
        private static readonly string[] SkinNames = { "Panel", "Button", "Field" };
        private static readonly int[] SkinStates = { 2, 3, 2 };
        private const int IconStates = 2;

        private readonly ISkinManager _skinManager;

        public SkinWindow(ISkinManager skinManager, ParameterServer parameterServer)
        {
            _skinManager = skinManager;
            Text = "Skin manager";
            ClientSize = new Size(480, 260);
            DoubleBuffered = true;

            ComboBox palettes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(8, 8), Width = 160 };
            palettes.Items.AddRange(PaletteManager.PaletteNames);
            palettes.SelectedIndexChanged += (sender, e) => parameterServer.SetValue(PaletteManager.SelectedPalette, palettes.SelectedItem);
            Controls.Add(palettes);

            _skinManager.Advice(this);
        }

        public void OnSkinChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _skinManager.UnAdvice(this);
            base.OnFormClosed(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(_skinManager.BackgroundColor);
            using (SolidBrush l1 = new SolidBrush(_skinManager.L1BackgroundColor))
                e.Graphics.FillRectangle(l1, 180, 8, 60, 22);
            using (SolidBrush l2 = new SolidBrush(_skinManager.L2BackgroundColor))
                e.Graphics.FillRectangle(l2, 250, 8, 60, 22);

            for (int skin = 0; skin < SkinNames.Length; skin++)
            {
                ISkin background = _skinManager.GetSkin(SkinNames[skin]);
                ITextSkin textSkin = _skinManager.GetTextSkin(SkinNames[skin]);
                for (int state = 0; state < SkinStates[skin]; state++)
                {
                    Rectangle rect = new Rectangle(8 + state * 155, 40 + skin * 50, 150, 40);
                    if (background != null)
                        background.Draw(e, state, rect);
                    if (textSkin != null)
                    {
                        TextRenderer.DrawText(e.Graphics, SkinNames[skin] + " " + state, Font, new Point(rect.X + 8, rect.Y + 12), textSkin.TextColor(state));
                        TextRenderer.DrawText(e.Graphics, "12.5", Font, new Point(rect.X + 100, rect.Y + 12), textSkin.ValueColor(state));
                    }
                }
            }

            ISkin icon = _skinManager.GetIcon("Alarm");
            for (int state = 0; icon != null && state < IconStates; state++)
                icon.Draw(e, state, new Rectangle(8 + state * 40, 195, 32, 32));
        }
    }
}
