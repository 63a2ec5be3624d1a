/*
 * Frames a page given as CommonLayoutData with a title, a back link, an optional progress bar, the
 * page's content, a bottom area and a row of action buttons. FillLayout sets every part from the
 * data on each call, so a page redraws by calling it again. The only state kept between calls is
 * the back action, which SetGoBack stores for the back link's click handler.
 */
using Alrator.JALVOMEX.Wizard.Lite.Pages;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    public partial class CommonLayout : UserControl
    {
        /// <summary>
        /// Null whenever SetGoBack hides the back link.
        /// </summary>
        private Action _goBack;

        public CommonLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Draws everything again from the data, so a page calls it after each change.
        /// </summary>
        public void FillLayout(CommonLayoutData data)
        {
            TitleTextBlock.Text = data.Title;

            // The page's own back action comes first; else one page back, which the first page
            // has not.
            if (data.OnGoBack != null)
            {
                SetGoBack(data.OnGoBack.Label, data.OnGoBack.Action);
            }
            else if (Navigator.PreviousPageTitle != null)
            {
                SetGoBack(Navigator.PreviousPageTitle, () => Navigator.GoBack());
            }
            else
            {
                SetGoBack(null, null);
            }

            // A null Progress hides the bar and sets it to 0, so no earlier value lingers.
            PageProgress.Visibility = data.Progress.HasValue ? Visibility.Visible : Visibility.Collapsed;
            PageProgress.Value = data.Progress ?? 0;

            PageContent.Content = data.Content;
            BottomContent.Content = data.CustomBottomContent;

            // Cleared on each fill so earlier buttons do not stay beside the new ones.
            ActionButtonsPanel.Children.Clear();
            if (data.ActionButtons == null)
            {
                return;
            }
            foreach (var actionButton in data.ActionButtons)
            {
                // Named in full because Button in this namespace is the layout's data type.
                var button = new System.Windows.Controls.Button
                {
                    Content = actionButton.Label,
                    IsEnabled = !actionButton.IsDisabled,
                    FontWeight = actionButton.Type == ButtonType.Primary ? FontWeights.Bold : FontWeights.Normal,
                    Padding = new Thickness(12, 4, 12, 4),
                    Margin = new Thickness(8, 0, 0, 0)
                };
                button.Click += (sender, e) => actionButton.OnClick();
                ActionButtonsPanel.Children.Add(button);
            }
        }

        private void SetGoBack(string label, Action goBack)
        {
            _goBack = goBack;
            BackLabel.Text = "< " + label;
            BackTextBlock.Visibility = goBack == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void BackHyperlink_Click(object sender, RoutedEventArgs e)
        {
            _goBack();
        }
    }
}
