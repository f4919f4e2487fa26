/*
 * Loads the tutorial tree from TutorialsRepository, flattens it into a list of titled sections,
 * and exposes that list grouped for display, each section holding its articles in order. On iOS,
 * articles whose title contains "Android" are left out. When loading returns nothing, a message
 * tells the user whether they are offline or hit an error, and the earlier list stays in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using LannoTix.Models.Api;
using LannoTix.Repositories;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Tutorials
{
    public class VideoListViewModel : PageViewModelBase
    {
        /// <summary>
        /// Each read builds a new Command, and running it reloads the videos and bypasses the
        /// repository cache.
        /// </summary>
        public Command RefreshCommand {
            get {
                return new Command(async () => {
                    await Initialize(true);
                });
            }
        }

        private List<DocumentationTitleApi> _videos;
        public List<DocumentationTitleApi> Videos
        {
            get { return _videos; }
            set
            {
                // GroupedVideo is computed from Videos, so its change is raised here too, which
                // makes the grouped binding rebuild.
                if (Equals(Videos, value)) return;
                _videos = value;
                RaisePropertyChanged(nameof(GroupedVideo));
                RaisePropertyChanged(nameof(Videos));
            }
        }

        /// <summary>
        /// Sections with null Articles are dropped, and the rest are ordered by Order. A null
        /// section title becomes a single space.
        /// </summary>
        public List<Grouping<string, DocumentationArticleApi>> GroupedVideo {
            get {
                if (Videos == null) return new List<Grouping<string, DocumentationArticleApi>>();
                return new List<Grouping<string, DocumentationArticleApi>>(Videos.Where(x=> x.Articles != null)
                    .OrderBy(x=> x.Order)
                    .Select(x => new Grouping<string, DocumentationArticleApi>(x.Title ?? " ", FilterArticles(x))).ToList());
            }
        }

        private static List<DocumentationArticleApi> FilterArticles(DocumentationTitleApi doc) {
            if (Device.RuntimePlatform != Device.iOS) {
                return doc.Articles.OrderBy(y => y.Order).ToList();
            }

            // The check is a case-sensitive substring match on the article title.
            return doc.Articles.Where(x => !x.Title.Contains("Android")).OrderBy(y=> y.Order).ToList();
        }

        public async Task Initialize(bool forceRefresh) {
            try {
                IsRefreshing = true;

                Node<DocumentationTitleApi> tutorials = await MobileUnity.Resolve<TutorialsRepository>().Get(forceRefresh);
                // A null result leaves Videos as it was. The finally block still clears
                // IsRefreshing on this early return.
                if (tutorials == null)
                {
                    string message = MobileUnity.Resolve<IConnectivity>().IsConnected ? "Une erreur s'est produite lors de la récupération des vidéos." : "Connectez-vous à internet pour visionner les vidéos.";
                    MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Error, message);
                    return;
                }

                List<DocumentationTitleApi> videos = tutorials.FlatenTree();
                Videos = videos;

            } finally {
                IsRefreshing = false;
            }
        }

    }
}
