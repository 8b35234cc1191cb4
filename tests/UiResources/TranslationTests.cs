using System;
using System.Globalization;
using System.Threading;
using Dalrotia.Spotlight.UI.Resources;
using Xunit;

namespace Spotlight.Tests.UiResources
{
    public class TranslationTests
    {
        private static readonly TranslationManager Translations = TranslationManager.ServiceInstance;

        // The manager is one per process and keeps the language other tests (or a stored setting) gave it.
        public TranslationTests() => Translations.SetCurrentLanguage(new CultureInfo("en-US"), false);

        [Fact]
        public void Translate_ReadsTheProductTexts_AndShowsMissingKeysMarked()
        {
            Assert.Equal("Yes", Translations.Translate("Yes"));
            Assert.Equal("3 issue(s) were skipped", Translations.TranslateFormat("SkippedFiles", 3));
            Assert.True(Translations.ContainsKey("Yes"));

            Assert.Equal("!NoSuchText!", Translations.Translate("NoSuchText"));
            Assert.False(Translations.ContainsKey("NoSuchText"));
        }

        [Fact]
        public void SupportedLanguage_IsTheExactOne_ElseOneOfTheSameLanguage_ElseUsEnglish()
        {
            Assert.Equal("de-DE", Translations.GetSupportedLanguage(new CultureInfo("de-DE")).Name);
            Assert.Equal("pt-BR", Translations.GetSupportedLanguage(new CultureInfo("pt-PT")).Name);
            Assert.Equal("en-US", Translations.GetSupportedLanguage(new CultureInfo("en-GB")).Name);
            Assert.Equal("en-US", Translations.GetSupportedLanguage(new CultureInfo("sv-SE")).Name);
        }

        [Fact]
        public void SetCurrentLanguage_SwitchesToTheSupportedLanguage_AndAnnouncesOnlyAChange()
        {
            var changes = 0;
            using (AttachFeed())
            using (Translations.LanguageChangeFeed.Subscribe(_ => changes++))
            {
                Translations.SetCurrentLanguage(new CultureInfo("fr-CA"));
                Assert.Equal("fr-FR", Translations.CurrentLanguage.Name);
                Assert.Equal("fr-FR", Thread.CurrentThread.CurrentUICulture.Name);
                Translations.SetCurrentLanguage(new CultureInfo("fr-FR"));
                Assert.Equal(1, changes);

                // Texts with no French version fall back to the neutral ones.
                Assert.Equal("Yes", Translations.Translate("Yes"));

                Translations.SetCurrentLanguage(new CultureInfo("en-US"));
                Assert.Equal(2, changes);
            }
        }

        /// <summary>
        /// The feed adds its handler to the manager's event through the synchronization context the
        /// manager was made under (another test's, in this process), so later: a change that comes
        /// through shows it is attached. Ends in US English.
        /// </summary>
        private static IDisposable AttachFeed()
        {
            var attached = new ManualResetEventSlim();
            var subscription = Translations.LanguageChangeFeed.Subscribe(_ => attached.Set());
            var german = false;
            Assert.True(SpinWait.SpinUntil(() =>
            {
                german = !german;
                Translations.SetCurrentLanguage(new CultureInfo(german ? "de-DE" : "en-US"), false);
                return attached.Wait(10);
            }, TimeSpan.FromSeconds(30)));
            Translations.SetCurrentLanguage(new CultureInfo("en-US"), false);
            return subscription;
        }

        [Fact]
        public void PluralKey_IsTheSingularOneForExactlyOne_AndUnpairedKeysStay()
        {
            var plurals = PluralMapping.Instance;

            Assert.Equal("TimeSpanSecond1", plurals.GetPluralizedKey("TimeSpanSecondMore", 1));
            Assert.Equal("TimeSpanSecondMore", plurals.GetPluralizedKey("TimeSpanSecond1", 0));
            Assert.Equal("TimeSpanSecondMore", plurals.GetPluralizedKey("TimeSpanSecond1", 2));
            Assert.Equal("Yes", plurals.GetPluralizedKey("Yes", 1));
            Assert.Equal("!TimeSpanSecond1!", Translations.TranslatePlural("TimeSpanSecondMore", 1));
        }

        [Fact]
        public void FileSize_StepsBy1024_WithAtMostTwoDecimals_UpToTerabytes()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var sizes = new FileSizeLocalizer(Translations);

                Assert.Equal("1023 !UnitSizeByte!", sizes.ToLocalizedSize(1023));
                Assert.Equal("1.5 !UnitSizeKiloByte!", sizes.ToLocalizedSize(1536));
                Assert.Equal("1.33 !UnitSizeMegaByte!", sizes.ToLocalizedSize(1394606));
                Assert.Equal("2048 !UnitSizeTeraByte!", sizes.ToLocalizedSize(2048UL << 40));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
