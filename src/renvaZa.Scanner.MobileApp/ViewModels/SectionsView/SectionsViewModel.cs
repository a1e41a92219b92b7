/*
 * Backs a page that lists the section names for a set of events received as a navigation query.
 * ApplyQueryAttributes stores the events, and both the page-appearing and refresh commands reload
 * the list through RefreshSections. RefreshSections asks the section service for the sections of
 * the events' distinct ids and fills the observable collection on the main thread. Picking a
 * section navigates to the scan view with the stored events and the chosen section, then clears
 * the selection.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using renvaZa.Infrastructure;
using renvaZa.Scanner.DTO;
using renvaZa.Scanner.MobileApp.Services;
using renvaZa.Scanner.MobileApp.Utilities;

namespace renvaZa.Scanner.MobileApp.ViewModels.SectionsView
{
    public partial class SectionsViewModel : BaseViewModel<SectionsViewModel>, IQueryAttributable
    {
        #region Fields

        private readonly ISectionService _sectionService;
        private readonly IAlertUtility _alertUtility;
        private readonly ITokenUtility _tokenUtility;
        private readonly INavigationUtility _navigationUtility;
        private readonly ILogService _logService;
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// Set only by ApplyQueryAttributes; if a refresh runs before it is set, the Select call
        /// throws and the general catch shows that exception's message.
        /// </summary>
        private VMShow[] _events;

        #endregion Fields

        #region Properties
        [ObservableProperty]
        private ObservableCollection<string> _sections = [];

        [ObservableProperty]
        private bool _isEmpty;

        [ObservableProperty]
        private string _selectedSection;

        #endregion Properties

        #region Constructors

        public SectionsViewModel(
            ILogService logService,
            ISectionService sectionService,
            IAlertUtility alertUtility,
            ITokenUtility tokenUtility,
            INavigationUtility navigationUtility,
            IDeviceService deviceService)
        {
            _sectionService = sectionService.NotNull();
            _alertUtility = alertUtility.NotNull();
            _tokenUtility = tokenUtility.NotNull();
            _navigationUtility = navigationUtility.NotNull();
            _logService = logService.NotNull();
            _deviceService = deviceService.NotNull();
        }

        #endregion Constructors

        #region Methods

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // A missing "events" key throws, and a value that is not a VMShow array leaves the
            // field null.
            _events = query["events"] as VMShow[];
        }

        [RelayCommand]
        private async Task PageAppearing()
        {
            await RefreshSections();
        }

        [RelayCommand]
        private async Task Refresh()
        {
            await RefreshSections();
        }

        [RelayCommand]
        private async Task SelectSection(string selectedSection)
        {
            // A null selection returns without navigating.
            if (selectedSection == null)
            {
                return;
            }

            // The localized "all sections" entry is passed on as null rather than as its display
            // text.
            if (selectedSection == Properties.Resources.AllSections)
            {
                selectedSection = null;
            }

            await _navigationUtility.GoToScanView(_events, selectedSection);

            // Reset after navigation returns, so the item no longer shows as selected.
            SelectedSection = null;
        }

        private async Task RefreshSections()
        {
            // IsWorking makes a refresh that starts while another is running return at once.
            if (IsWorking)
            {
                return;
            }

            // Properties bound to the UI are changed on the main thread.
            await (_deviceService.InvokeOnMainThreadAsync(() =>
            {
                IsEmpty = false;
                IsWorking = true;
                Sections.Clear();
            }));

            try
            {
                // Repeated ids are requested once; events with ids 5, 5 and 7 send [5, 7].
                var eventIds = _events.Select(e => e.Id).Distinct().ToArray();
                var sections = await _sectionService.ListByEvents(eventIds);

                // The finally block still runs after this return and sets both flags again,
                // leaving IsEmpty true because Sections was cleared above.
                if ((sections == null) || !sections.Any())
                {
                    IsWorking = false;
                    IsEmpty = true;
                    return;
                }

                // Null or empty names are dropped, so if every returned name is blank, Sections
                // stays empty and the finally block sets IsEmpty.
                sections = sections.Where(s => !string.IsNullOrEmpty(s));

                await (_deviceService.InvokeOnMainThreadAsync(() =>
                {
                    foreach (var section in sections)
                    {
                        Sections.Add(section);
                    }
                }));
            }
            catch (HttpRequestException ex)
            {
                // Network failures show a fixed unreachable-network message, while other
                // exceptions below show their own message.
                _logService.Error(ex, ex.Message);

                await _alertUtility.Display(
                    Properties.Resources.Error,
                    Properties.Resources.NetworkIsUnreachable,
                    Properties.Resources.OK);

                return;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, ex.Message);

                await _alertUtility.Display(
                    Properties.Resources.Error,
                    ex.Message,
                    Properties.Resources.OK);

                return;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the busy flag
                // is cleared and IsEmpty matches the collection.
                await (_deviceService.InvokeOnMainThreadAsync(() =>
                {
                    IsWorking = false;
                    IsEmpty = !Sections.Any();
                }));
            }
        }

        #endregion Methods
    }
}
