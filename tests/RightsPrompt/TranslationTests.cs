using System.Globalization;
using System.Threading;
using Dalrotia.Spotlight.UI.AdministrativeRightsProvider;
using Microsoft.Win32;
using Xunit;

namespace Spotlight.Tests.RightsPrompt
{
    public class TranslationTests
    {
        private const string UserKey = @"SOFTWARE\Dalrotia\Security\UserInterface";

        [Fact]
        public void Language_FromTheUserSetting_MapsToASupportedOne_AndTextComesFromTheResources()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Assert.Equal("de-DE", WithUserLanguage("de-AT").Name);
                Assert.Equal("en-US", WithUserLanguage("pl-PL").Name);
                Assert.Equal("en-US", WithUserLanguage("no-such-language").Name);

                var translation = new Translation();
                Assert.Equal("Yes", translation.Get("NotificationYesLabel"));
                Assert.Equal(string.Empty, translation.Get("NoSuchKey"));
                Assert.Equal(string.Empty, translation.Get(null));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(UserKey, false);
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        private static CultureInfo WithUserLanguage(string language)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(UserKey))
            {
                key.SetValue("UiLanguage", language);
            }

            new Translation();
            return Thread.CurrentThread.CurrentUICulture;
        }
    }
}
