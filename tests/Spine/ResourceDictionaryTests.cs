using System;
using System.Reflection;
using Xamarin.Forms;
using Xunit;

namespace DalbeTro.Tests.Spine
{
    /// <summary>
    /// The resource dictionaries the pages merge by path (/Pages/... is part 007's src folder, the
    /// themes sit under ThemeResources/) load from those paths with the keys the pages take.
    /// </summary>
    public class ResourceDictionaryTests
    {
        public ResourceDictionaryTests()
        {
            Forms.Init(null, null);
        }

        private static ResourceDictionary Load(string resourcePath)
        {
            var resources = new ResourceDictionary();
            resources.SetAndLoadSource(new Uri("/" + resourcePath + ";assembly=DalbeTro", UriKind.RelativeOrAbsolute), resourcePath, typeof(App).GetTypeInfo().Assembly, null);
            return resources;
        }

        [Theory]
        [InlineData("Pages/Settings/Common/SettingsCommonResources.xaml", "SettingsGroupViewTemplate")]
        [InlineData("Pages/Base/ActivityHistorySharedResources.xaml", "ActivityGroupHeaderTemplate")]
        [InlineData("ThemeResources/DarkTheme.xaml", "LabelColor")]
        public void APageMergedDictionaryHoldsTheKeysItsPagesTake(string resourcePath, string key)
        {
            Assert.True(Load(resourcePath).TryGetValue(key, out _));
        }
    }
}
