/*
 * Holds the journal and weather comments of one day's report for the current work site, and lets
 * the user step from day to day, reload and save. LoadInputCommentaireAsync fetches the report for
 * the site code and CurrentDate. A successful answer fills Guid, the two editable comments and
 * their Initial copies. Validate creates a report when Guid is empty, or else updates the report
 * with that Guid, and both paths copy the server's answer back in the same way. Changing
 * CurrentDate clears Guid, so the day has to be reloaded before Validate can reach an existing
 * report. Failed answers are kept in LastException.
 */
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Interfaces;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class InputCommentaireViewModel : BaseViewModel
    {
        #region FIELDS

        private readonly IRapportJournalierChantierDataService serviceRapportJournalierChantier;
        /// <summary>
        /// Runs the pull-to-refresh: it reloads from the server and then clears IsRefreshing.
        /// </summary>
        private Command forceRefreshCommentaireCommand;
        private DateTime currentDate = DateTime.Today;
        private bool displayDatePopup = false;
        private bool isRefreshing = false;
        /// <summary>
        /// Identifies the report that was loaded or saved for CurrentDate. When it is null or
        /// empty, Validate creates a report instead of updating one.
        /// </summary>
        private string guid;
        private string commentaireJournal;
        private string commentaireMeteo;
        /// <summary>
        /// Keep the comments as the server last returned them, while CommentaireJournal and
        /// CommentaireMeteo follow the user's edits.
        /// </summary>
        private string initialCommentaireJournal;
        private string initialCommentaireMeteo;

        #endregion

        public Command ForceRefreshCommentaireCommand
        {
            get => forceRefreshCommentaireCommand;
            private set
            {
                if (Equals(forceRefreshCommentaireCommand, value))
                {
                    return;
                }
                forceRefreshCommentaireCommand = value;
                OnPropertyChanged();
            }
        }

        public bool DisplayDatePopup
        {
            get => displayDatePopup;
            set
            {
                // Each setter returns early on an equal value, so PropertyChanged is raised only
                // on a real change.
                if (displayDatePopup == value)
                {
                    return;
                }

                displayDatePopup = value;
                OnPropertyChanged();
            }
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value)
                {
                    return;
                }

                isRefreshing = value;
                OnPropertyChanged();
            }
        }

        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                // DateTime.Equals compares ticks, so setting the same date again keeps Guid. A
                // different time on the same day counts as a change.
                if (DateTime.Equals(currentDate, value))
                {
                    return;
                }
                currentDate = value;
                // The report shown belongs to the previous day: its Guid goes with it, so that
                // Validate never updates another day's report.
                Guid = null;
                // InfoDate and PreviousDayValid are computed from CurrentDate, so bound views are
                // told to read them again.
                OnPropertyChanged(nameof(InfoDate));
                OnPropertyChanged(nameof(PreviousDayValid));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ToShortDateString follows the current culture, so the same day can display differently
        /// on different devices.
        /// </summary>
        public string InfoDate => CurrentDate.ToShortDateString();

        public DateTime MinDateTime => GlobaleContext.WorkSite.DateDebutChantier;
        /// <summary>
        /// With no upper bound, next-day navigation is unlimited.
        /// </summary>
        public DateTime MaxDateTime => DateTime.MaxValue;
        /// <summary>
        /// The previous day can be shown down to the site's start day, as the date picker allows.
        /// Any time-of-day part of the start date also counts in the comparison.
        /// </summary>
        public bool PreviousDayValid => CurrentDate.AddDays(-1) >= MinDateTime;
        public string Guid
        {
            get => guid;
            set
            {
                // An ordinal comparison treats two nulls as equal, but null and "" as different.
                if (string.Equals(guid, value, StringComparison.Ordinal))
                {
                    return;
                }

                guid = value;
                OnPropertyChanged();
            }
        }

        public string CommentaireJournal
        {
            get => commentaireJournal;
            set
            {
                if (string.Equals(commentaireJournal, value, StringComparison.Ordinal))
                {
                    return;
                }

                commentaireJournal = value;
                OnPropertyChanged();
            }
        }

        public string CommentaireMeteo
        {
            get => commentaireMeteo;
            set
            {
                if (string.Equals(commentaireMeteo, value, StringComparison.Ordinal))
                {
                    return;
                }

                commentaireMeteo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The Initial copies use the same compare-then-notify pattern as the editable comments.
        /// </summary>
        public string InitialCommentaireJournal { get => initialCommentaireJournal; set { if (string.Equals(initialCommentaireJournal, value, StringComparison.Ordinal)) return; initialCommentaireJournal = value; OnPropertyChanged(); } }
        public string InitialCommentaireMeteo { get => initialCommentaireMeteo; set { if (string.Equals(initialCommentaireMeteo, value, StringComparison.Ordinal)) return; initialCommentaireMeteo = value; OnPropertyChanged(); } }

        public InputCommentaireViewModel(IRapportJournalierChantierDataService serviceRapportJournalierChantier)
        {
            this.serviceRapportJournalierChantier = serviceRapportJournalierChantier;
            // The lambda awaits the whole load before it resets IsRefreshing, so the refresh
            // indicator stays visible until the fetch has finished.
            ForceRefreshCommentaireCommand = new Command(
                async () =>
                {
                    await LoadInputCommentaireAsync(LoadType.LoadFromServer);
                    IsRefreshing = false;
                });
        }

        /// <summary>
        /// The attribute carries the message to show while the load runs.
        /// </summary>
        [LoadingIndicator(message: "Rafraichissement des commentaires journaliers...")]
        public async Task LoadInputCommentaireAsync(LoadType loadType)
        {
            try
            {
                // The report is looked up by site code and by the date formatted as
                // year/month/day.
                var parameters = new RapportJournalierChantierParameters(GlobaleContext.WorkSite.Code, GetDateString(CurrentDate));
                var answer = await serviceRapportJournalierChantier.GetAsync(parameters, loadType);
                if (answer.Status == ResponseStatus.Ok)
                {
                    Guid = answer.Value.Guid;
                    CommentaireJournal = answer.Value.CommentaireJournal;
                    CommentaireMeteo = answer.Value.CommentaireMeteo;
                    // The Initial copies come from the same answer, so right after a load they
                    // match the editable fields.
                    InitialCommentaireJournal = answer.Value.CommentaireJournal;
                    InitialCommentaireMeteo = answer.Value.CommentaireMeteo;
                }
                else
                {
                    // On failure the fields are left as they were. After a day change they may
                    // still show the previous day's comments, which Validate then saves as a new
                    // report of the day shown.
                    LastException = answer.Exception;
                }
            }
            finally
            {
                // The finally block resets RefreshingList even when GetAsync throws.
                RefreshingList = false;
            }
        }

        public async Task Validate()
        {
            // Both null and "" mean there is no report yet for the date shown.
            if (string.IsNullOrEmpty(Guid))
            {
                await Create();
            }
            else
            {
                await Update();
            }
        }

        public async Task GoToPreviousDay()
        {
            // The date changes first, which clears Guid, and only then does the load run. If the
            // load fails, Guid stays null and Validate will create a report.
            CurrentDate = CurrentDate.AddDays(-1);
            await LoadInputCommentaireAsync(LoadType.LoadFromServer);
        }
        public async Task GoToNextDay()
        {
            // Unlike the previous-day swipe, there is no bound check before moving forward.
            CurrentDate = CurrentDate.AddDays(+1);
            await LoadInputCommentaireAsync(LoadType.LoadFromServer);
        }

        public async Task SwipeGestureEvent(SwipedEventArgs e)
        {
            switch (e.Direction)
            {
                // A right swipe goes back one day, down to the site's start, and a left swipe goes
                // forward one day. Other directions are ignored.
                case SwipeDirection.Right when PreviousDayValid:
                    await GoToPreviousDay();
                    break;
                case SwipeDirection.Left:
                    await GoToNextDay();
                    break;
                default:
                    break;
            }
        }

        #region PRIVATE_METHODES

        /// <summary>
        /// Pads only the month and day. For example, 5 March 2024 gives "2024/03/05" and 12
        /// November 2023 gives "2023/11/12", while the year is used as it stands.
        /// </summary>
        private string GetDateString(DateTime date)
        {
            var year = date.Year.ToString();
            var month = date.Month.ToString();
            var day = date.Day.ToString();
            if (day.Length < 2)
            {
                day = "0" + day;
            }
            if (month.Length < 2)
            {
                month = "0" + month;
            }

            return year + "/" + month + "/" + day;
        }
        /// <summary>
        /// Sends the site code, the formatted date and both comments. On success, the Guid the
        /// server returns is what lets later Validate calls update this report.
        /// </summary>
        private async Task Create()
        {
            var parameters = new RapportJournalierChantierCreateParameters(GlobaleContext.WorkSite.Code, GetDateString(CurrentDate), CommentaireJournal, CommentaireMeteo);
            var answer = await serviceRapportJournalierChantier.CreateAsync(parameters);
            if (answer.Status == ResponseStatus.Ok)
            {
                Guid = answer.Value.Guid;
                CommentaireJournal = answer.Value.CommentaireJournal;
                CommentaireMeteo = answer.Value.CommentaireMeteo;
                InitialCommentaireJournal = answer.Value.CommentaireJournal;
                InitialCommentaireMeteo = answer.Value.CommentaireMeteo;
            }
            else
            {
                LastException = answer.Exception;
            }
            // Unlike in the load, this reset is not in a finally block, so it runs only once
            // CreateAsync has returned.
            RefreshingList = false;
        }
        /// <summary>
        /// Only Guid and the two comments are sent, so the report is identified by Guid alone and
        /// neither the site nor the date is passed.
        /// </summary>
        private async Task Update()
        {
            var parameters = new RapportJournalierChantierUpdateParameters(Guid, CommentaireJournal, CommentaireMeteo);
            var answer = await serviceRapportJournalierChantier.UpdateAsync(parameters);
            if (answer.Status == ResponseStatus.Ok)
            {
                Guid = answer.Value.Guid;
                CommentaireJournal = answer.Value.CommentaireJournal;
                CommentaireMeteo = answer.Value.CommentaireMeteo;
                InitialCommentaireJournal = answer.Value.CommentaireJournal;
                InitialCommentaireMeteo = answer.Value.CommentaireMeteo;
            }
            else
            {
                LastException = answer.Exception;
            }
            // As in Create, RefreshingList is reset only after UpdateAsync has returned.
            RefreshingList = false;
        }
        #endregion
    }
}
