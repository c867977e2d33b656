/*
 * Stand-in for LethalConfig, the in-game config menu: it keeps the items added to it in order, and a caller
 * finds an item by section and name to set its value or press its button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using LethalConfig.ConfigItems;

namespace LethalConfig
{
    public static class LethalConfigManager
    {
        public static List<BaseConfigItem> Items { get; } = new();

        public static void AddConfigItem(BaseConfigItem configItem) => Items.Add(configItem);

        /// <summary>The entry is not shown in the menu unless an item is added for it.</summary>
        public static void SkipAutoGenFor(ConfigEntryBase configEntry) { }

        public static BaseConfigItem Find(string section, string name) =>
            Items.LastOrDefault(item => item.Section == section && item.Name == name);
    }
}

namespace LethalConfig.ConfigItems.Options
{
    public class FloatSliderOptions
    {
        public float Min { get; set; }
        public float Max { get; set; }
        public bool RequiresRestart { get; set; }
    }
}

namespace LethalConfig.ConfigItems
{
    public abstract class BaseConfigItem
    {
        public string Section { get; protected set; }
        public string Name { get; protected set; }
    }

    public abstract class BaseValueConfigItem<T> : BaseConfigItem
    {
        public ConfigEntry<T> Entry { get; }

        protected BaseValueConfigItem(ConfigEntry<T> entry)
        {
            Entry = entry;
            Section = entry.Definition.Section;
            Name = entry.Definition.Key;
        }

        /// <summary>What the player sets in the menu.</summary>
        public T Value { get => Entry.Value; set => Entry.Value = value; }
    }

    public class BoolCheckBoxConfigItem(ConfigEntry<bool> entry, bool requiresRestart) : BaseValueConfigItem<bool>(entry);

    public class IntSliderConfigItem(ConfigEntry<int> entry, bool requiresRestart) : BaseValueConfigItem<int>(entry);

    public class FloatSliderConfigItem : BaseValueConfigItem<float>
    {
        public FloatSliderConfigItem(ConfigEntry<float> entry, bool requiresRestart) : base(entry) { }

        public FloatSliderConfigItem(ConfigEntry<float> entry, Options.FloatSliderOptions options) : base(entry) { }
    }

    public class TextInputFieldConfigItem(ConfigEntry<string> entry, bool requiresRestart) : BaseValueConfigItem<string>(entry);

    public class HexColorInputFieldConfigItem(ConfigEntry<string> entry, bool requiresRestart) : BaseValueConfigItem<string>(entry);

    public class TextDropDownConfigItem(ConfigEntry<string> entry, bool requiresRestart) : BaseValueConfigItem<string>(entry);

    public class GenericButtonConfigItem : BaseConfigItem
    {
        private readonly Action buttonAction;

        public GenericButtonConfigItem(string section, string name, string description, string buttonText, Action buttonAction)
        {
            Section = section;
            Name = name;
            this.buttonAction = buttonAction;
        }

        /// <summary>What the player does on the button.</summary>
        public void Press() => buttonAction();
    }
}
