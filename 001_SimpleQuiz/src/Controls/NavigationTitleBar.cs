/*
 * Builds a title bar with a sidebar button, a title, an optional subtitle and a toolbar area for
 * extra buttons, all styled from application resources. Each property setter, binding context
 * change and added toolbar button calls CheckLayout. CheckLayout first builds the child views once
 * through InitializeLayout, then syncs them with the stored fields. When the binding context is a
 * Page, it hides that page's NavigationPage bar so this control stands in for it. Taps on the
 * sidebar button are forwarded as SidebarButtonClicked.
 */
using System;
using Xamarin.Forms;

namespace SimpleQuiz.Controls
{
    public class NavigationTitleBar : StackLayout
    {
        private string title;
        private string subtitle;

        private bool hideSidebar;
        private SidebarButtonType sidebarButtonType;
        private ImageButton buttonSidebar;
        private Label labelTitle;
        private Label labelSubtitle;
        private StackLayout layoutToolbar;

        public string Title
        {
            get { return title; }
            set { title = value; CheckLayout(); }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set { subtitle = value; CheckLayout(); }
        }

        public bool HideSidebar
        {
            get { return hideSidebar; }
            set { hideSidebar = value; CheckLayout(); }
        }

        /// <summary>
        /// Both accessors go straight to buttonSidebar, which InitializeLayout creates, so the
        /// layout must already have been built by an earlier CheckLayout call.
        /// </summary>
        public ImageSource SidebarButtonSource { get { return buttonSidebar.Source; } set { buttonSidebar.Source = value; CheckLayout(); } }

        public SidebarButtonType SidebarButtonStyle { get { return sidebarButtonType; } set { sidebarButtonType = value; CheckLayout(); } }

        public enum SidebarButtonType : int
        {
            Burger = 0,
            Back = 1,
        }

        public event EventHandler SidebarButtonClicked;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            CheckLayout();
        }

        /// <summary>
        /// Because of the buttonSidebar guard, repeated CheckLayout calls build the children only
        /// once. Each style key read from Application.Current.Resources must exist there.
        /// </summary>
        private void InitializeLayout()
        {
            if (buttonSidebar != null)
                return;

            this.Style = (Style)Application.Current.Resources["navTitleBar"];

            buttonSidebar = new ImageButton
            {
                Style = (Style)Application.Current.Resources["navTitleBarIcon"]
            };
            // ImageButton raises Clicked only while its Command is unset, so this forwarding
            // depends on buttonSidebar having no Command. The original sender and ClickedArgs are
            // passed on.
            buttonSidebar.Clicked += (sender, e) =>
            {
                if (SidebarButtonClicked != null)
                    SidebarButtonClicked(sender, e);
            };

            labelTitle = new Label
            {
                Style = (Style)Application.Current.Resources["navTitleBarH1"]
            };
            labelSubtitle = new Label
            {
                Style = (Style)Application.Current.Resources["navTitleBarH2"]
            };

            var layoutTitles = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Children =
                {
                    labelTitle,
                    labelSubtitle
                }
            };

            layoutToolbar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var layoutInner = new StackLayout
            {
                Style = (Style)Application.Current.Resources["navTitleBarInnerContainer"],
                Children =
                {
                    buttonSidebar,
                    layoutTitles,
                    layoutToolbar
                }
            };

            this.Children.Add(layoutInner);
        }

        public void AddToolbarButton(View button)
        {
            // Any style the caller gave the button is replaced with navTitleBarIcon.
            button.HorizontalOptions = LayoutOptions.End;
            button.Style = (Style)Application.Current.Resources["navTitleBarIcon"];

            layoutToolbar.Children.Add(button);

            CheckLayout();
        }

        private void CheckLayout()
        {
            InitializeLayout();

            if (this.BindingContext != null)
            {
                Page page = this.BindingContext as Page;
                // This only turns the navigation bar off, and only when it is shown; nothing here
                // turns it back on.
                if (page != null && NavigationPage.GetHasNavigationBar(page))
                    NavigationPage.SetHasNavigationBar(page, false);
            }

            buttonSidebar.IsVisible = !HideSidebar;
            if (buttonSidebar.IsVisible)
            {
                // This replaces the navTitleBarIcon style set in InitializeLayout. A hidden button
                // keeps whatever style it had last.
                switch (sidebarButtonType)
                {
                    case SidebarButtonType.Burger:
                        buttonSidebar.Style = (Style)Application.Current.Resources["navTitleBarIconBurger"];
                        break;
                    case SidebarButtonType.Back:
                        buttonSidebar.Style = (Style)Application.Current.Resources["navTitleBarIconBack"];
                        break;
                }
            }

            labelTitle.Text = title;
            labelSubtitle.Text = subtitle;

            // Null and empty subtitles both hide the second label, leaving only the title line.
            if (String.IsNullOrEmpty(subtitle))
            {
                labelSubtitle.IsVisible = false;
            }
            else
            {
                labelSubtitle.IsVisible = true;
            }
        }
    }
}
