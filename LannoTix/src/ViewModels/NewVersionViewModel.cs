/*
 * Prepares the newer-version page from the versions saved by the last check. Initialize fills
 * NewVersions with the newest release first and sets a French title that is singular or plural by
 * count, then reports whether any version exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Models.Api;
using LannoTix.Models.Local;

namespace LannoTix.ViewModels
{
    /// <summary>
    /// Lists the newer versions found by the last version check (GlobalSettings.LastVersions).
    /// </summary>
    public class NewVersionViewModel : ViewModelBase
    {
        private string _title;
        private List<ApplicationVersion> _newVersions;

        public string Title
        {
            get => _title;
            set
            {
                if (_title == value) return;
                _title = value;
                RaisePropertyChanged();
            }
        }

        public List<ApplicationVersion> NewVersions
        {
            get => _newVersions;
            set
            {
                if (Equals(_newVersions, value)) return;
                _newVersions = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns false when there is no newer version to show.
        /// </summary>
        public Task<bool> Initialize()
        {
            // A missing list becomes an empty one, so the Count and Any below never see null.
            NewVersions = GlobalSettings.Current.LastVersions?.OrderByDescending(x => x.ReleaseDate).ToList() ?? new List<ApplicationVersion>();
            // Two versions give the plural title, while one or none gives the singular.
            Title = NewVersions.Count > 1 ? "Nouvelles versions disponibles" : "Nouvelle version disponible";
            return Task.FromResult(NewVersions.Any());
        }
    }
}
