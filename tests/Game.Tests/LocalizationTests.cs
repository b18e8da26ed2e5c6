/*
 * Exercises the game's localization through a GameHost booted per test: text lookup with
 * parameters, plural forms and fallback, switching language and keeping that choice for a later
 * host, languages and texts added by mods, recording missing keys into a sorted file, components
 * that relabel themselves on a language change, and localized random names. Each test resolves
 * ILocalizationHandler, ILanguageManifest and ILocalizationManifest from the same host, so a
 * change made through one service is checked through another. Tests that open two hosts in turn
 * expect the chosen language to outlive the first host.
 */
using System;
using System.IO;
using System.Linq;
using Fennelia.Utilities;
using Host;
using SongsOfConquest.Client.UI;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Common.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LocalizationTests : BootTest
    {
        /// <summary>
        /// Finds French by its code in the host's language manifest; the tests pass the result to
        /// SetCurrentLanguage.
        /// </summary>
        private static ILanguageDefinition French(GameHost host) =>
            host.Resolve<ILanguageManifest>().GetForLanguageCode("fr");

        /// <summary>
        /// Builds a language definition the way a mod supplies one, by overwriting its serialized
        /// private fields from JSON with _usesSystemLanguage turned off, so only the given name and
        /// code are set.
        /// </summary>
        private static LanguageDefinition ModLanguage(string name, string code)
        {
            var definition = ScriptableObject.CreateInstance<LanguageDefinition>();
            // The doubled braces in the interpolated string become literal JSON braces; name and
            // code are inserted unescaped, so they must not hold quotes.
            JsonUtility.FromJsonOverwrite(
                $"{{\"_usesSystemLanguage\":false,\"_languageName\":\"{name}\",\"_languageCode\":\"{code}\"}}", definition);
            return definition;
        }

        [Fact]
        public void TextLookup_FormatsParametersAndPluralsAndFallsBack()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();

                // A fresh host starts in English.
                Assert.Equal("en", localization.CurrentLanguage.LanguageCode);
                Assert.Equal("Yes", localization.GetText("Common/Yes"));
                // The single argument fills the message's placeholder.
                Assert.Equal("An error occurred: disk", localization.GetText("Common/PlatformErrorPopup/UnknownError", "disk"));
                // An int argument selects the plural form: 1 gives the singular "point" and 3
                // gives "points".
                Assert.Equal("1 experience point", localization.GetText("Common/Stats/xp", 1));
                Assert.Equal("3 experience points", localization.GetText("Common/Stats/xp", 3));
                // Missing everywhere: the fallback language has nothing either, so the key shows.
                Assert.Equal("Common/Nothing", localization.GetText("Common/Nothing"));
                // When the key is missing, TryGetText formats the supplied default with the
                // arguments, so "default {0}" with 2 gives "default 2".
                Assert.Equal("default 2", localization.TryGetText("Common/Nothing", "default {0}", 2));
            }
        }

        [Fact]
        public void ChooseLanguage_SwitchesCultureAndPluralsAndIsSavedForTheNextStart()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                var mods = host.Resolve<ILocalizationManifest>();
                // Mod keys ending in _0 and _1 hold the singular and plural forms that
                // GetPluralText picks between by amount.
                mods.AddModKey("English", "Test/Unit_0", "{0} unit");
                mods.AddModKey("English", "Test/Unit_1", "{0} units");
                mods.AddModKey("French", "Test/Unit_0", "{0} unité");
                mods.AddModKey("French", "Test/Unit_1", "{0} unités");
                var changes = 0;
                localization.OnLanguageChanged += () => changes++;

                // English counts 0 as plural, so amount 0 picks Test/Unit_1, and the format
                // argument 0 fills it: "0 units".
                Assert.Equal("0 units", localization.GetPluralText("Test/Unit", 0, 0));
                // Under English culture 1.5 is written with a dot; only the number before the
                // space is compared.
                Assert.Equal("1.5", localization.GetText("Test/Unit_0", 1.5).Split(' ')[0]);
                // Returns true when the language is switched.
                Assert.True(localization.SetCurrentLanguage(French(host)));

                Assert.Equal(1, changes);
                // The switch also reaches the I2 localization manager and the global
                // selected-language variable, not only the handler.
                Assert.Equal("fr", I2.Loc.LocalizationManager.CurrentLanguageCode);
                Assert.Equal(SystemLanguage.French, GlobalLocalizationVariables.SelectedLanguage);
                Assert.Equal("Oui", localization.GetText("Common/Yes"));
                // French counts 0 as singular, so the same call now picks Test/Unit_0.
                Assert.Equal("0 unité", localization.GetPluralText("Test/Unit", 0, 0));
                // French culture formats 1.5 with a comma.
                Assert.Equal("1,5 unité", localization.GetText("Test/Unit_0", 1.5));
                // The built-in xp key also gives the singular for 0 in French.
                Assert.Equal("0 point d'expérience", localization.GetText("Common/Stats/xp", 0));
                // A null language is refused and reported as false.
                Assert.False(localization.SetCurrentLanguage(null));
                // Across all content profiles exactly English and French are listed, in that
                // order.
                Assert.Equal(new[] { "en", "fr" },
                    localization.GetAllLanguages(ContentProfileType.All).Select(l => l.LanguageCode));
            }

            // A second host, started after the first is disposed, comes up in French, so the
            // choice was saved and read back at start.
            using (var host = new GameHost())
            {
                Assert.Equal("Oui", host.Resolve<ILocalizationHandler>().GetText("Common/Yes"));
            }
        }

        [Fact]
        public void ModLanguagesAndTexts_AddOverrideAndClear()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                var languages = host.Resolve<ILanguageManifest>();
                var mods = host.Resolve<ILocalizationManifest>();
                var changes = 0;
                localization.OnLanguageChanged += () => changes++;

                // A mod language with a new code is added and its name comes back through the out
                // value.
                Assert.True(languages.TryAddFromMod(ModLanguage("Elvish", "elv"), out var added));
                Assert.Equal("Elvish", added);
                // A code already taken is refused, and the out value names the existing language
                // that holds it.
                Assert.False(languages.TryAddFromMod(ModLanguage("Gallic", "fr"), out var clash));
                Assert.Equal("French", clash);
                Assert.True(localization.SetCurrentLanguage(languages.GetForLanguageCode("elv")));
                // Elvish has no texts of its own: the mod's English text, then the fallback language.
                mods.AddModKey("English", "Test/Greeting", "Hello");
                Assert.Equal("Hello", localization.GetText("Test/Greeting"));
                Assert.Equal("Yes", localization.GetText("Common/Yes"));

                mods.AddModKey("Elvish", "Common/Yes", "Aye");
                mods.AddModKey("Elvish", "Common/No", "Nay");
                // The counter is reset after the keys are added, so only a change raised during
                // the next frame is counted: exactly one for both Elvish keys.
                changes = 0;
                host.RunFrames(1);
                Assert.Equal(1, changes);
                Assert.Equal("Aye", localization.GetText("Common/Yes"));

                // Clearing mod texts and then mod languages brings back the base "Yes" and removes
                // the Elvish definition, so its lookup gives null.
                mods.ClearModLocalizations();
                languages.ClearMods();
                Assert.Equal("Yes", localization.GetText("Common/Yes"));
                Assert.Null(languages.GetForLanguageCode("elv"));
            }
        }

        [Fact]
        public void ModLanguages_ASavedModLanguageIsTakenWhenItsModAddsIt()
        {
            using (var host = new GameHost())
            {
                var languages = host.Resolve<ILanguageManifest>();
                languages.TryAddFromMod(ModLanguage("Elvish", "elv"), out _);
                // Choosing Elvish here is what the second host is expected to remember.
                host.Resolve<ILocalizationHandler>().SetCurrentLanguage(languages.GetForLanguageCode("elv"));
                // The mod is unloaded with the program; the language asset stays loaded in this process.
                languages.ClearMods();
            }

            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                var changes = 0;
                localization.OnLanguageChanged += () => changes++;
                // At start no loaded language has the saved code, so the second host begins in
                // English.
                Assert.Equal("en", localization.CurrentLanguage.LanguageCode);

                // Once a mod adds the saved language, the handler switches to it and raises one
                // change event.
                host.Resolve<ILanguageManifest>().TryAddFromMod(ModLanguage("Elvish", "elv"), out _);

                Assert.Equal("elv", localization.CurrentLanguage.LanguageCode);
                Assert.Equal(1, changes);
            }
        }

        [Fact]
        public void MissingTranslations_AreCollectedSortedIntoTheFile()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                var file = Path.Combine(DataPath, "missing.txt");
                // Saving before collection is turned on throws.
                Assert.Throws<InvalidOperationException>(() => localization.SaveMissingTranslationsToFile(file));

                // From here on, each lookup of a missing key is recorded.
                localization.EnableCollectingMissingTranslations(true);
                localization.GetText("Menu/Zebra");
                // Arguments are recorded with the key, and a null argument is written as "null".
                localization.GetText("Menu/Apple", 3, null);
                // A plural lookup with a default goes into the "not likely" section, tagged Plural
                // with the amount asked.
                localization.TryGetPluralText("Loose", 2, "x");
                localization.GetText("Menu/Zebra");
                localization.GetText("Common/Yes");
                localization.SaveMissingTranslationsToFile(file);

                var lines = File.ReadAllLines(file);
                // The first section is sorted by key: Apple comes before Zebra although Zebra was
                // looked up first.
                Assert.Equal(new[] { "LIKELY to be missing translations:", "", "Menu/Apple (params: 3, null)", "Menu/Zebra" },
                    lines.Take(4));
                // The second section starts at line index 9; the lines between the two checked
                // ranges are not compared.
                Assert.Equal(new[] { "NOT LIKELY to be missing translations:", "", "Loose (Plural, amount asked:2)" },
                    lines.Skip(9));
            }
        }

        [Fact]
        public void AutoLocalized_TextAndImageFollowTheLanguage()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                var label = new GameObject("Label");
                // The object is kept inactive while components are added, so their Awake and
                // OnEnable run only on activation, after the localization key has been set from
                // JSON.
                label.SetActive(false);
                var text = label.AddComponent<UITextMesh>();
                JsonUtility.FromJsonOverwrite("{\"_localizationKey\":\"Common/Yes\"}", label.AddComponent<UITextMeshLocalization>());
                label.SetActive(true);
                Assert.Equal("Yes", text.Text);

                var english = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                var french = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                var picture = new GameObject("Picture");
                picture.SetActive(false);
                var image = picture.AddComponent<LocalizedUIImage>();
                // One mapping is set from JSON with its language given as the raw enum value 2.
                JsonUtility.FromJsonOverwrite("{\"_mappings\":[{\"Language\":2}]}", image);
                // The mapping's sprite and the default sprite are private, so they are set through
                // reflection; the cast-and-assign reaches the stored element only because
                // SpriteMapping is a reference type.
                var mappings = (System.Collections.IList)typeof(LocalizedUIImage)
                    .GetField("_mappings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(image);
                ((LocalizedUIImage.SpriteMapping)mappings[0]).LocalizedSprite = french;
                typeof(LocalizedUIImage).GetField("_defaultSprite", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(image, english);
                picture.SetActive(true);
                // In English no mapping applies, so the default sprite is shown.
                Assert.Same(english, image.Sprite);

                // One language switch updates both the text and the image.
                localization.SetCurrentLanguage(French(host));
                Assert.Equal("Oui", text.Text);
                Assert.Same(french, image.Sprite);
            }
        }
    
        [Fact]
        public void RandomNames_AreLocalizedAndAvoidTheBannedOnes()
        {
            using (var host = new GameHost())
            {
                var localization = host.Resolve<ILocalizationHandler>();
                // Range(2, 68) takes keys 2 through 69; with all of them banned, the player name
                // generator is expected to return "Aldric".
                var allButOne = Enumerable.Range(2, 68).Select(i => localization.GetText($"NameGenerator/PlayerName/{i}")).ToList();

                Assert.Equal("Aldric", NameGenerator.GetPlayerName(localization, allButOne));
                // A team name comes from localized text, so no raw key may leak into it.
                Assert.DoesNotContain("NameGenerator", NameGenerator.GetTeamName(localization));
                var game = NameGenerator.GetGameName(localization, "Aldric");
                // The English game name is the possessive form followed by two more words, three
                // in all.
                Assert.StartsWith("Aldric's ", game);
                Assert.Equal(3, game.Split(' ').Length);

                localization.SetCurrentLanguage(French(host));
                // In French the player's name comes last, after "de".
                Assert.EndsWith(" de Aldric", NameGenerator.GetGameName(localization, "Aldric"));
            }
        }
    }
}
