// Stand-in for the Wizard control of Cristi Potlog's Wizard control (namespace
// CristiPotlog.Controls): Back, Next and Cancel buttons under one page at a time.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CristiPotlog.Controls
{
    public class Wizard : UserControl
    {
        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            public AfterSwitchPagesEventArgs(int newIndex)
            {
                NewIndex = newIndex;
            }

            public int NewIndex { get; }
        }

        public class WizardPageCollection
        {
            private readonly Wizard owner;
            private readonly List<WizardPage> list = new List<WizardPage>();

            internal WizardPageCollection(Wizard owner)
            {
                this.owner = owner;
            }

            public WizardPage this[int index]
            {
                get { return list[index]; }
            }

            internal int Count
            {
                get { return list.Count; }
            }

            internal int IndexOf(WizardPage page)
            {
                return list.IndexOf(page);
            }

            public void AddRange(WizardPage[] pages)
            {
                list.AddRange(pages);
                owner.PagesAdded(pages);
            }
        }

        public event AfterSwitchPagesEventHandler AfterSwitchPages;

        private readonly WizardPageCollection pages;
        private readonly Button back = new Button();
        private readonly Button next = new Button();
        private readonly Button cancel = new Button();
        private readonly FlowLayoutPanel buttonBar = new FlowLayoutPanel();
        private int selectedIndex = -1;

        public Wizard()
        {
            pages = new WizardPageCollection(this);
            back.Text = "< &Back";
            cancel.Text = "Cancel";
            back.Click += delegate { SwitchTo(selectedIndex - 1); };
            next.Click += delegate { Next(); };
            cancel.Click += delegate { FindForm().DialogResult = DialogResult.Cancel; };
            // Right to left: Cancel at the right edge, then Next, then Back.
            buttonBar.FlowDirection = FlowDirection.RightToLeft;
            buttonBar.Padding = new Padding(8, 10, 8, 0);
            buttonBar.Controls.AddRange(new Control[] { cancel, next, back });
            buttonBar.Dock = DockStyle.Bottom;
            buttonBar.Height = 48;
            Controls.Add(buttonBar);
        }

        public WizardPageCollection Pages
        {
            get { return pages; }
        }

        public WizardPage SelectedPage
        {
            get { return selectedIndex < 0 ? null : pages[selectedIndex]; }
            set { SwitchTo(pages.IndexOf(value)); }
        }

        public bool BackEnabled
        {
            get { return back.Enabled; }
            set { back.Enabled = value; }
        }

        public bool NextEnabled
        {
            get { return next.Enabled; }
            set { next.Enabled = value; }
        }

        public bool CancelEnabled
        {
            get { return cancel.Enabled; }
            set { cancel.Enabled = value; }
        }

        public string NextText
        {
            get { return next.Text; }
            set { next.Text = value; }
        }

        /// <summary>
        /// Goes to the next page whether or not the Next button is enabled; on the last page it
        /// closes the form with OK.
        /// </summary>
        public void Next()
        {
            if (selectedIndex == pages.Count - 1)
                FindForm().DialogResult = DialogResult.OK;
            else
                SwitchTo(selectedIndex + 1);
        }

        private void PagesAdded(WizardPage[] added)
        {
            foreach (WizardPage page in added)
            {
                if (page.Parent != this)
                    Controls.Add(page);
                page.Visible = false;
            }
            if (selectedIndex < 0)
                ShowPage(0);
            else
                pages[selectedIndex].Visible = true;
        }

        /// <summary>
        /// Shows the page and resets the buttons: Back on but on the first page and on a Finish
        /// page, Next and Cancel on, Next reading OK on the last page.
        /// </summary>
        private void ShowPage(int index)
        {
            if (selectedIndex >= 0)
                pages[selectedIndex].Visible = false;
            selectedIndex = index;
            WizardPage page = pages[index];
            page.Visible = true;
            PerformLayout();
            back.Enabled = index > 0 && page.Style != WizardPageStyle.Finish;
            next.Enabled = true;
            cancel.Enabled = true;
            next.Text = index == pages.Count - 1 ? "OK" : "&Next >";
        }

        private void SwitchTo(int index)
        {
            ShowPage(index);
            if (AfterSwitchPages != null)
                AfterSwitchPages(this, new AfterSwitchPagesEventArgs(index));
        }

        // The selected page fills the control above the button bar.
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (selectedIndex >= 0)
                pages[selectedIndex].SetBounds(0, 0, ClientSize.Width, ClientSize.Height - buttonBar.Height);
        }
    }
}
