// Stand-in for the WizardPage class of Cristi Potlog's Wizard control (namespace
// CristiPotlog.Controls): a white panel that draws its Title and Description at its top.
using System.Drawing;
using System.Windows.Forms;

namespace CristiPotlog.Controls
{
    public enum WizardPageStyle
    {
        // The style of a page that sets none.
        Standard,
        Interior,
        // A page that ends the wizard: Back is off there.
        Finish
    }

    public class WizardPage : Panel
    {
        private string title = string.Empty;
        private string description = string.Empty;

        public WizardPage()
        {
            BackColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public WizardPageStyle Style { get; set; }

        public string Title
        {
            get { return title; }
            set { title = value ?? string.Empty; Invalidate(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value ?? string.Empty; Invalidate(); }
        }

        // The header: the title in bold, the description below it, wrapped to the page width.
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font bold = new Font(Font, FontStyle.Bold))
                e.Graphics.DrawString(title, bold, Brushes.Black, 16, 12);
            e.Graphics.DrawString(description, Font, Brushes.Black,
                new RectangleF(24, 34, Width - 48, Height - 34));
        }
    }
}
