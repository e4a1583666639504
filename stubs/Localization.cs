// Stand-ins for I2 Localization (I2.Loc: the current language) and TextMesh Pro (TMPro: only its namespace,
// which two scripts import without using it).
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; } = "English";
    }
}

namespace TMPro
{
    internal static class NamespaceOnly { }
}
