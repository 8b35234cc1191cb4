/*
 * Maps the scan threat-category checkboxes to one comma-separated setting, "ScanThreatCategories"
 * in the "ThreatCategories" provider, in which each token is + or - followed by a category code.
 * InitThreatCategories parses that string into the boolean properties and derives the two
 * tri-state group checkboxes. SaveThreatCategories rebuilds the string from the properties and
 * writes it. A tuple snapshot of the last successful load or save lets a failed or empty read fall
 * back to it, and a failed write reloads from the backend.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Shell;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Commands;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.ThreatCategoriesSettings
{
    [Export]
    [Reuse(ReuseType.Transient)]
    public class ThreatCategoriesSettingsViewModel : ViewModel {

        private readonly ISettingsServiceClient _settingsClient;
        /// <summary>
        /// True only while RestoreLastKnownGoodConfiguration copies the snapshot back; it raises no
        /// change notification of its own.
        /// </summary>
        public bool RestoreLastKnownGoodConfigurationInProgress { get; private set; }
        /// <summary>
        /// Category codes used in the setting string; each is written as "+code" when selected and
        /// "-code" otherwise.
        /// </summary>
        private readonly string _backdoorText = "BDC";
        private readonly string _doubleExtensionText = "HIDDENEXT";
        private readonly string _phishingText = "PHISH";
        private readonly string _securityPrivacyText = "SPR";
        private readonly string _fraudulentText = "PFS";
        private readonly string _potentialUnwantedApplicationsText = "PUA";
        private readonly string _gamesText = "GAME";
        private readonly string _jokesText = "JOKE";
        private readonly string _dialerText = "DIAL";
        private readonly string _othersText = "APPL"; 

        public ThreatCategoriesSettingsViewModel(ISettingsServiceClient settingsClient)
        {
            _settingsClient = settingsClient;
            // All categories start cleared, so a category missing from the stored string ends up
            // false.
            IsEnabled = true;
            RestoreLastKnownGoodConfigurationInProgress = false;
            Backdoor = false;
            DoubleExtension = false;
            Phishing = false;
            SecurityPrivacy = false;
            Fraudulent = false;
            PrivacyGroup = false;
            PotentialUnwantedApplications = false;
            Games = false;
            Jokes = false;
            Dialer = false;
            Others = false;
            ApplicationGroup = false;
            // The load must run before the snapshot so that the snapshot records what was read. If
            // the read fails here, the restore copies the tuple's default values (null groups and
            // all flags false), which are then saved as the snapshot.
            InitThreatCategories();
            SaveLastKnownGoodConfiguration();
        }

        #region Privacy


        /// <summary>
        /// Tri-state group box: true when all five privacy categories are set, false when none is,
        /// and null when they are mixed; it is derived at the end of InitThreatCategories and is
        /// never written to the backend.
        /// </summary>
        private bool? _privacyGroup;

        public bool? PrivacyGroup
        {
            get { return _privacyGroup; }
            set { SetProperty(ref _privacyGroup, value); }
        }

        private bool _backdoor;

        public bool Backdoor
        {
            get { return _backdoor; }
            set { SetProperty(ref _backdoor, value); }
        }

        private bool _doubleExtension;

        public bool DoubleExtension
        {
            get { return _doubleExtension; }
            set { SetProperty(ref _doubleExtension, value); }
        }

        private bool _phishing;

        public bool Phishing
        {
            get { return _phishing; }
            set { SetProperty(ref _phishing, value); }
        }

        private bool _securityPrivacy;

        public bool SecurityPrivacy
        {
            get { return _securityPrivacy; }
            set { SetProperty(ref _securityPrivacy, value); }
        }

        private bool _fraudulent;

        public bool Fraudulent
        {
            get { return _fraudulent; }
            set { SetProperty(ref _fraudulent, value); }
        }

        #endregion Privacy

        #region Application

        /// <summary>
        /// Same tri-state rule as PrivacyGroup, applied to Games, Jokes, Dialer and Others.
        /// </summary>
        private bool? _applicationGroup;

        public bool? ApplicationGroup
        {
            get { return _applicationGroup; }
            set { SetProperty(ref _applicationGroup, value); }
        }

        private bool _games;

        public bool Games
        {
            get { return _games; }
            set { SetProperty(ref _games, value); }
        }

        private bool _jokes;

        public bool Jokes
        {
            get { return _jokes; }
            set { SetProperty(ref _jokes, value); }
        }

        private bool _dialer;

        public bool Dialer
        {
            get { return _dialer; }
            set { SetProperty(ref _dialer, value); }
        }

        private bool _others;

        public bool Others
        {
            get { return _others; }
            set { SetProperty(ref _others, value); }
        }

        #endregion Application

        #region Potential Unwanted Applications

        /// <summary>
        /// Belongs to neither group, so it never affects PrivacyGroup or ApplicationGroup.
        /// </summary>
        private bool _potentialUnwantedApplications;

        public bool PotentialUnwantedApplications
        {
            get { return _potentialUnwantedApplications; }
            set { SetProperty(ref _potentialUnwantedApplications, value); }
        }

        #endregion Potential Unwanted Applications

        #region IsEnabled

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        private bool _resetConfirmationPopupOpen;

        public bool ResetConfirmationPopupOpen
        {
            get { return _resetConfirmationPopupOpen; }
            set { SetProperty(ref _resetConfirmationPopupOpen, value); }
        }

        #endregion

        /// <summary>
        /// Snapshot of every property after the last successful load or save, put back when a later
        /// read fails or returns an empty string.
        /// </summary>
        private (bool? privacyGroup, bool backdoor, bool doubleExtension, bool phishing, bool securityPrivacy, bool
            fraudulent, bool potentialUnwantedApplications, bool? applicationGroup, bool games, bool jokes, bool dialer,
            bool others) _lastKnownGoodConfiguration;

        /// <summary>
        /// Every one of the ten categories is written on each save, so the stored string is fully
        /// determined by the flags; the group properties are not part of it.
        /// </summary>
        public void SaveThreatCategories()
        {
            // Fixed prefix sent on every save regardless of the checkboxes; these codes have no
            // properties here and are skipped when parsing.
            var threatCategoriesString = "+ADSPY,+ADWARE,-PCK";

            if (Backdoor)
                threatCategoriesString += ",+" + _backdoorText;
            else
            {
                threatCategoriesString += ",-" + _backdoorText;
            }

            if (DoubleExtension)
            {
                threatCategoriesString += ",+" + _doubleExtensionText;
            }
            else
            {
                threatCategoriesString += ",-" + _doubleExtensionText;
            }

            if (Phishing)
            {
                threatCategoriesString += ",+" + _phishingText;
            }
            else
            {
                threatCategoriesString += ",-" + _phishingText;
            }

            if (SecurityPrivacy)
            {
                threatCategoriesString += ",+" + _securityPrivacyText;
            }
            else
            {
                threatCategoriesString += ",-" + _securityPrivacyText;
            }

            if (Fraudulent)
            {
                threatCategoriesString += ",+" + _fraudulentText;
            }
            else
            {
                threatCategoriesString += ",-" + _fraudulentText;
            }

            if (PotentialUnwantedApplications)
            {
                threatCategoriesString += ",+" + _potentialUnwantedApplicationsText;
            }
            else
            {
                threatCategoriesString += ",-" + _potentialUnwantedApplicationsText;
            }

            if (Games)
            {
                threatCategoriesString += ",+" + _gamesText;
            }
            else
            {
                threatCategoriesString += ",-" + _gamesText;

            }

            if (Jokes)
            {
                threatCategoriesString += ",+" + _jokesText;
            }
            else
            {
                threatCategoriesString += ",-" + _jokesText;

            }

            if (Dialer)
            {
                threatCategoriesString += ",+" + _dialerText;
            }
            else
            {
                threatCategoriesString += ",-" + _dialerText;

            }

            if (Others)
            {
                threatCategoriesString += ",+" + _othersText;
            }
            else
            {
                threatCategoriesString += ",-" + _othersText;
            }

            // With only Backdoor and Phishing selected, the value is
            // "+ADSPY,+ADWARE,-PCK,+BDC,-HIDDENEXT,+PHISH,-SPR,-PFS,-PUA,-GAME,-JOKE,-DIAL,-APPL".
            var response = _settingsClient.SetSetting<string>(new SetSettingArgs<string>
            {
                SettingsProviderKey = "ThreatCategories",
                Name = "ScanThreatCategories",
                Value = threatCategoriesString,
                IsUacRequired = false

            }).Response;

            // On a failed write the checkboxes are reloaded from the backend, which undoes the
            // user's edit, or they fall back to the snapshot if that read also fails. On success,
            // the new state becomes the snapshot.
            if (response != EResponse.Success)
            {
                InitThreatCategories();
            }
            else
            {
                SaveLastKnownGoodConfiguration();
            }
        }

        /// <summary>
        /// Only opens the confirmation popup; ResetThreatCategoriesCommand performs the reset.
        /// </summary>
        public DelegateCommand ResetCommand => new DelegateCommand(() => { ResetConfirmationPopupOpen = true; });

        public DelegateCommand ResetThreatCategoriesCommand => new DelegateCommand(ResetThreatCategories);

        /// <summary>
        /// Both groups are set to null because the defaults are mixed: in privacy only
        /// SecurityPrivacy is off, and in application only Dialer is on. This matches what
        /// InitThreatCategories would derive from the same flags.
        /// </summary>
        private void ResetThreatCategories()
        {
            Backdoor = true;
            DoubleExtension = true;
            Phishing = true;
            SecurityPrivacy = false;
            Fraudulent = true;
            PrivacyGroup = null;
            PotentialUnwantedApplications = true;
            Games = false;
            Jokes = false;
            Dialer = true;
            Others = false;
            ApplicationGroup = null;
            ResetConfirmationPopupOpen = false;
            // Written at once; if the write fails, the flags are reloaded from the backend rather
            // than kept.
            SaveThreatCategories();
        }

        private void InitThreatCategories()
        {

            var getSettingResponse = _settingsClient.GetSetting<string>(new GetSettingArgs
            {
                SettingsProviderKey = "ThreatCategories",
                Name = "ScanThreatCategories"
            });

            var threatCategoriesString = getSettingResponse.Value;

            // A failed read or an empty string takes nothing from the backend and restores the
            // last snapshot instead.
            if (getSettingResponse.Response != EResponse.Success || string.IsNullOrEmpty(threatCategoriesString))
            {
                RestoreLastKnownGoodConfiguration();
                return;
            }

            // Empty tokens from doubled or trailing commas are dropped.
            var threatCategories = threatCategoriesString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Each token is compared, ignoring case, with "+code" and "-code" for every category.
            // Unknown tokens such as the fixed prefix codes are skipped. A category missing from
            // the string keeps its current value, and if a code appears twice, the later token
            // wins.
            foreach (var category in threatCategories)
            {
                if (category.Equals("+" + _othersText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Others = true;
                }
                else if (category.Equals("-" + _othersText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Others = false;
                }
                else if (category.Equals("+" + _backdoorText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Backdoor = true;
                }
                else if (category.Equals("-" + _backdoorText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Backdoor = false;
                }
                else if (category.Equals("+" + _dialerText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Dialer = true;
                }
                else if (category.Equals("-" + _dialerText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Dialer = false;
                }
                else if (category.Equals("+" + _gamesText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Games = true;
                }
                else if (category.Equals("-" + _gamesText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Games = false;
                }
                else if (category.Equals("+" + _doubleExtensionText, StringComparison.CurrentCultureIgnoreCase))
                {
                    DoubleExtension = true;
                }
                else if (category.Equals("-" + _doubleExtensionText, StringComparison.CurrentCultureIgnoreCase))
                {
                    DoubleExtension = false;
                }
                else if (category.Equals("+" + _jokesText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Jokes = true;
                }
                else if (category.Equals("-" + _jokesText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Jokes = false;
                }
                else if (category.Equals("+" + _fraudulentText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Fraudulent = true;
                }
                else if (category.Equals("-" + _fraudulentText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Fraudulent = false;
                }
                else if (category.Equals("+" + _phishingText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Phishing = true;
                }
                else if (category.Equals("-" + _phishingText, StringComparison.CurrentCultureIgnoreCase))
                {
                    Phishing = false;
                }
                else if (category.Equals("+" + _potentialUnwantedApplicationsText, StringComparison.CurrentCultureIgnoreCase))
                {
                    PotentialUnwantedApplications = true;
                }
                else if (category.Equals("-" + _potentialUnwantedApplicationsText, StringComparison.CurrentCultureIgnoreCase))
                {
                    PotentialUnwantedApplications = false;
                }
                else if (category.Equals("+" + _securityPrivacyText, StringComparison.CurrentCultureIgnoreCase))
                {
                    SecurityPrivacy = true;
                }
                else if (category.Equals("-" + _securityPrivacyText, StringComparison.CurrentCultureIgnoreCase))
                {
                    SecurityPrivacy = false;
                }
            }

            // Set group privacy
            if (Backdoor && DoubleExtension && Phishing && SecurityPrivacy && Fraudulent)
            {
                PrivacyGroup = true;
            }
            else if (!Backdoor && !DoubleExtension && !Phishing && !SecurityPrivacy && !Fraudulent)
            {
                PrivacyGroup = false;
            }
            else
            {
                // Any mix, such as Backdoor on and the other four off, gives the indeterminate
                // state.
                PrivacyGroup = null;
            }

            // Set group application
            if (Games && Jokes && Dialer && Others)
            {
                ApplicationGroup = true;
            }
            else if (!Games && !Jokes && !Dialer && !Others)
            {
                ApplicationGroup = false;
            }
            else
            {
                // For example, the reset defaults, with only Dialer on, land here.
                ApplicationGroup = null;
            }
        }

        /// <summary>
        /// Copies the current values, including the derived group states, into the tuple.
        /// </summary>
        private void SaveLastKnownGoodConfiguration()
        {
            _lastKnownGoodConfiguration = (PrivacyGroup, Backdoor, DoubleExtension, Phishing, SecurityPrivacy,
                Fraudulent, PotentialUnwantedApplications, ApplicationGroup, Games, Jokes, Dialer, Others);
        }

        /// <summary>
        /// Assigns every property from the snapshot through its setter, so each change is
        /// announced; the in-progress flag is true only during these assignments, so handlers of
        /// those notifications can tell the change came from a restore.
        /// </summary>
        private void RestoreLastKnownGoodConfiguration()
        {
            RestoreLastKnownGoodConfigurationInProgress = true;
            PrivacyGroup = _lastKnownGoodConfiguration.privacyGroup;
            Backdoor = _lastKnownGoodConfiguration.backdoor;
            DoubleExtension = _lastKnownGoodConfiguration.doubleExtension;
            Phishing = _lastKnownGoodConfiguration.phishing;
            SecurityPrivacy = _lastKnownGoodConfiguration.securityPrivacy;
            Fraudulent = _lastKnownGoodConfiguration.fraudulent;
            PotentialUnwantedApplications = _lastKnownGoodConfiguration.potentialUnwantedApplications;
            ApplicationGroup = _lastKnownGoodConfiguration.applicationGroup;
            Games = _lastKnownGoodConfiguration.games;
            Jokes = _lastKnownGoodConfiguration.jokes;
            Dialer = _lastKnownGoodConfiguration.dialer;
            Others = _lastKnownGoodConfiguration.others;
            RestoreLastKnownGoodConfigurationInProgress = false;
        }
    }
}
