/*
 * Signpost data for the empty layout. It passes a DongleStatus parameter on to the page and
 * ignores any other value, including null.
 */
using Alrator.JALVOMEX.Wizard.Lite.Layouts;

namespace Alrator.JALVOMEX.Wizard.Lite.Pages.Signpost
{
    /// <summary>
    /// MainWindow sends this through Navigator.GoTo to choose which Signpost panel shows.
    /// </summary>
    public enum DongleStatus
    {
        Connected,
        Disconnected,
        Unsupported
    }

    public class SignpostData : EmptyLayoutData
    {
        public SignpostData()
        {
            Title = "Signpost";
            Content = new SignpostPage();
        }

        public override void LoadWithParams(object data)
        {
            if (data is not DongleStatus status)
            {
                return;
            }
            (Content as SignpostPage).SetParams(status);
        }
    }
}
