using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
    /// <summary>
    /// two-page tab control: two tab buttons on top, the content of the current page below them
    /// </summary>
    public class TalleNorTabControl : Control
    {
        private const int TabHeight = 20;

        private TalleNorTabButton btnTab1;
        private TalleNorTabButton btnTab2;
        private Control m_TabPage1Content = null;
        private Control m_TabPage2Content = null;
        private int m_CurrentPage = 1;

        /// <summary>
        /// raised before the current page changes
        /// </summary>
        public event EventHandler BeforePageChanged;

        /// <summary>
        /// raised after the current page has changed
        /// </summary>
        public event EventHandler CurrentPageChanged;

        /// <summary>
        /// constructor
        /// </summary>
        public TalleNorTabControl()
        {
            btnTab1 = new TalleNorTabButton();
            btnTab2 = new TalleNorTabButton();
            btnTab1.Parent = this;
            btnTab2.Parent = this;
            // the tab of the current page stays pressed when the mouse button is released
            btnTab1.ToogleAndHold = true;
            btnTab2.ToogleAndHold = true;
            btnTab1.Click += new EventHandler(btnTab1_Click);
            btnTab2.Click += new EventHandler(btnTab2_Click);
            // a modal dialog disables the buttons, which clears their pressed state
            btnTab1.EnabledChanged += new EventHandler(btnTab_EnabledChanged);
            btnTab2.EnabledChanged += new EventHandler(btnTab_EnabledChanged);
            BackColor = globals.ColorBackground;
        }

        public string Btn1Text
        {
            set { btnTab1.Text = value; }
        }

        public string Btn2Text
        {
            set { btnTab2.Text = value; }
        }

        /// <summary>
        /// value must not be null. It is reparented into this control and laid out at once.
        /// </summary>
        public Control TabPage1Content
        {
            set
            {
                m_TabPage1Content = value;
                m_TabPage1Content.Parent = this;
                doResize();
            }
        }

        public Control TabPage2Content
        {
            set
            {
                m_TabPage2Content = value;
                m_TabPage2Content.Parent = this;
                doResize();
            }
        }

        /// <summary>
        /// the page shown: 1 or 2
        /// </summary>
        public int CurrentPage
        {
            get { return m_CurrentPage; }
        }

        /// <summary>
        /// shows page 1 or 2
        /// </summary>
        public void showPage(int page)
        {
            // Selecting the page already shown raises no events. Any value other than 1 or 2 hides
            // both pages and releases both tabs.
            if (page != m_CurrentPage)
            {
                // BeforePageChanged sees the old CurrentPage. CurrentPageChanged sees the new one,
                // after the layout.
                if (BeforePageChanged != null)
                    BeforePageChanged(this, EventArgs.Empty);
                m_CurrentPage = page;
                doResize();
                if (CurrentPageChanged != null)
                    CurrentPageChanged(this, EventArgs.Empty);
            }
        }

        private void btnTab1_Click(object sender, EventArgs e)
        {
            showPage(1);
        }

        private void btnTab2_Click(object sender, EventArgs e)
        {
            showPage(2);
        }

        /// <summary>
        /// The pressed state is restored whenever a tab is enabled or disabled.
        /// </summary>
        private void btnTab_EnabledChanged(object sender, EventArgs e)
        {
            markCurrentTab();
        }

        /// <summary>
        /// the tab of the current page is shown pressed
        /// </summary>
        private void markCurrentTab()
        {
            btnTab1.BtnState = (m_CurrentPage == 1);
            btnTab2.BtnState = (m_CurrentPage == 2);
        }

        private void doResize()
        {
            // An odd width gives the extra pixel to tab 2; for example, 241 gives 120 and 121.
            int half = Width / 2;
            btnTab1.Bounds = new Rectangle(0, 0, half, TabHeight);
            btnTab2.Bounds = new Rectangle(half, 0, Width - half, TabHeight);
            markCurrentTab();
            // Both pages share the area below the tabs. Its height is 0 when the control is no
            // taller than the tabs.
            Rectangle page = new Rectangle(0, TabHeight, Width, Math.Max(0, Height - TabHeight));
            if (m_TabPage1Content != null)
            {
                m_TabPage1Content.Bounds = page;
                m_TabPage1Content.Visible = (m_CurrentPage == 1);
            }
            if (m_TabPage2Content != null)
            {
                m_TabPage2Content.Bounds = page;
                m_TabPage2Content.Visible = (m_CurrentPage == 2);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            doResize();
            base.OnResize(e);
        }
    }
}
