// Stand-in for the phone's Microsoft.Phone.Tasks (Windows Phone 7 SDK): there is no phone browser or
// marketplace here, so each task prints what the phone would open. With COLLAPSTICKS_SCORE_SERVER set,
// the browser also opens the page on that server (the studio's stand-in site), as the phone's would.
using System;
using System.Net.Http;

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("WebBrowserTask: " + Uri);
            Uri page = MatchRemoveGame2NameSpace.ScoreRequests.OnServer(Uri);
            if (page == null)
                return;
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                    client.GetAsync(page).Wait();
            }
            catch (Exception)
            {
            }
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("MarketplaceReviewTask: the marketplace would open this game's review page");
        }
    }
}
