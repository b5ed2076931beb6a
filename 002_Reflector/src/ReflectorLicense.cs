/*
 * Holds license and trial checks, shared through static members. Reading IsTrialExpired runs the
 * trial check, which stores a trial start on first use and accepts it for seven days. If the date
 * is unreadable or out of range, or the trial has elapsed, the check forces the license to expire
 * and overwrites the stored start. Key checks need ReflectorNativeInstance to be assigned first.
 * The two instance methods start a server call with the callback only when a registry flag asks
 * for it.
 */
using System;
using System.Windows;
using ZaltefenWPFObjects;
using Zaltefen;

namespace Reflector
{
    public class ReflectorLicense : ZaltefenProgramData
    {
        #region Fields
        internal static RFServerWrapper.RFServerWrapper ReflectorNativeInstance = null;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Computed afresh on every read, so each access may write to storage and log.
        /// </summary>
        internal static bool IsTrialExpired { get { return CheckIsTrialExpired(); } }
        internal static DateTime TrialStartDate { get; set; }
        #endregion Properties

        #region Private Static Methods
        private static bool CheckIsTrialExpired()
        {
            // A fixed default that is kept only when the stored date is rejected; every other path
            // replaces it.
            TrialStartDate = new DateTime(2017, 11, 01);

            string trialStartString = GetTrialStart();

            // An empty value means no trial has started yet: the current time is stored as the
            // start and the trial counts as active.
            if (string.IsNullOrEmpty(trialStartString))
            {
                Logger.P("[UX] [License] Trial not yet started");

                TrialStartDate = DateTime.Now;
                StoreTrialStart(ZaltefenConversion.ConvertDateTimeToString(TrialStartDate));
                return false;
            }
            else
            {
                DateTime? parsedTrialDate = null;

                // The stored date must parse and fall between a fixed earliest date and one day
                // from now; anything else is handled like an expired trial.
                if(ZaltefenWPFExtendedFunctionality.TryParseDateTime(trialStartString, out parsedTrialDate)
                    && parsedTrialDate != null
                    && parsedTrialDate >= new DateTime(2015, 2, 1)
                    && parsedTrialDate <= DateTime.Now.AddDays(1))
                {
                    TrialStartDate = (DateTime)parsedTrialDate;

                    // Seven days, inclusive: a start three days ago is still valid, while one
                    // eight days ago has expired.
                    if (DateTime.Now <= parsedTrialDate.Value.AddDays(7.0))
                    {
                        Logger.P("[UX] [License] Trial valid");
                        return false;
                    }
                    else
                    {
                        Logger.P("[UX] [License] Trial expired");

                        // Force an expiration of the license.......of the expired trial.
                        ReflectorRegistrySettings.ForceExpireLicense();
                        // Overwrites the stored start with a date before the accepted range, so
                        // every later check takes the invalid-date branch and returns true.
                        ExpireTrial();
                        return true;
                    }
                }
                else
                {
                    Logger.P("[UX] [License] Invalid trial date");

                    // Force an expiration of the license.......of the expired trial.
                    ReflectorRegistrySettings.ForceExpireLicense();
                    ExpireTrial();
                    return true;
                }
            }
        }
        #endregion Private Static Methods

        #region Public Methods
        internal void PhoneHome(string licenseWitHyphens, ISQLicenseValidationCallback callback)
        {
            if (string.IsNullOrEmpty(licenseWitHyphens))
            {
                return;
            }

            System.Reflection.Assembly appAssemmbly = System.Reflection.Assembly.GetExecutingAssembly();
            Version version = appAssemmbly.GetName().Version;

            if (!ReflectorRegistrySettings.PhonedHome)
            {
                SQLicenseValidation licenseValidater = new SQLicenseValidation(callback);
                licenseValidater.PhoneHome(licenseWitHyphens, AppVersion: version.Major + "." + version.Minor + "." + version.Build);
            }
        }

        internal void ValidateBL(string licenseWitHyphens, ISQLicenseValidationCallback callback)
        {
            // If license key does not exist, return.
            if (string.IsNullOrEmpty(licenseWitHyphens))
            {
                return;
            }

            System.Reflection.Assembly appAssemmbly = System.Reflection.Assembly.GetExecutingAssembly();
            Version version = appAssemmbly.GetName().Version;

            // See if validation about an expiring license key needs to be performed.
            if (ReflectorRegistrySettings.BLNeedsValidated)
            {
                SQLicenseValidation licenseValidater = new SQLicenseValidation(callback);
                // Uses the same version string as PhoneHome; the call is made only while
                // BLNeedsValidated is set.
                licenseValidater.ValidateBL(licenseWitHyphens, AppVersion: version.Major + "." + version.Minor + "." + version.Build);
            }
        }

        public static void ExpireTrial()
        {
            StoreTrialStart(new DateTime(2000, 1, 1).ToString());
        }

        internal static System.Nullable<bool> CheckLicenseIsValid(string license)
        {
            // Callers must assign ReflectorNativeInstance before any check; without it this throws
            // instead of returning false.
            if (ReflectorNativeInstance == null)
            {
                throw new NotImplementedException("ReflectorNativeInstance not set");
            }

            if (String.IsNullOrEmpty(license))
            {
                return false;
            }

            try
            {
                // Any exception from the native check becomes false, so false covers both a
                // rejected key and a failed check.
                return ReflectorNativeInstance.ValidateLicenseKey(license);
            }
            catch
            {
                return false;
            }
        }

        internal static string FormatLicense(string license)
        {
            if (String.IsNullOrEmpty(license))
            {
                return null;
            }

            // Clean exraneous spaces out of the license key.
            license = license.Replace(" ", "");

            // Ensure that the *required* control character is passed at the end of the license string.
            if (!license.EndsWith("\0"))
            {
                // Spaces are removed first, then at most one terminator is added: "AB CD" becomes
                // "ABCD" followed by a NUL character. An input that already ends in NUL gets no
                // second one.
                license += "\0";
            }

            return license;
        }
        #endregion Public Methods
    }
}
