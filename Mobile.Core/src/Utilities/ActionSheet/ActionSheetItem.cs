/*
 * Describes entries for action sheets and alert buttons, each pairing a title with an action
 * value. Action sheet items can also carry an optional icon name and an optional accessory. For
 * items built from enum values, the icon name comes from an ActionSheetItemAttribute placed on the
 * enum field, which GetIconName reads through reflection. Fields without that attribute give a
 * null icon. ActionSheetItemAccessory is an abstract base; the text accessory is the one subclass
 * shown.
 */
using System;

namespace Mobile.Core.Utilities.ActionSheet
{
    public class ActionSheetItem<TAction>
    {
        public TAction Action { get; }
        public string Title { get; }
        public string IconName { get; }
        public ActionSheetItemAccessory Accessory { get; }

        public ActionSheetItem(string title, TAction action, string iconName, ActionSheetItemAccessory accessory)
        {
            Title = title;
            Action = action;
            IconName = iconName;
            Accessory = accessory;
        }
    }

    public abstract class ActionSheetItemAccessory
    {
        protected ActionSheetItemAccessory() {}
    }

    public class ActionSheetItemTextAccessory : ActionSheetItemAccessory
    {
        public string Text { get; }
        public ActionSheetItemTextAccessory(string text)
        {
            Text = text;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ActionSheetItemAttribute : Attribute
    {
        public string IconName { get; }

        public ActionSheetItemAttribute(string iconName)
        {
            IconName = iconName;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ActionSheetDateItemAttribute : Attribute
    { }

    public class AlertSheetButtonItems {}

    public class AlertSheetButtonItems<TAction> {
        public TAction Action { get; }
        public string Title { get; }

        public AlertSheetButtonItems(string title, TAction action)
        {
            Title = title;
            Action = action;
        }

        /// <summary>
        /// This is a static factory whose TEnum is independent of the class's TAction, so it is
        /// reached as AlertSheetButtonItems&lt;TEnum&gt;.CreateFromEnum.
        /// </summary>
        public static AlertSheetButtonItems<TEnum> CreateFromEnum<TEnum>(string title, TEnum action)
            where TEnum : Enum
            => new AlertSheetButtonItems<TEnum>(title, action);
    }

    public static class ActionSheetExtensions
    {
        public static string GetIconName(this Enum @enum)
        {
            var attribute = @enum.GetAttributeOfType<ActionSheetItemAttribute>();
            return attribute?.IconName;
        }

        private static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            // Looks up the field named by the value's ToString(). A value with no single named
            // field, such as a cast number or a combined flags value, makes GetMember return an
            // empty array, and memInfo[0] then throws.
            var memInfo = enumVal.GetType().GetMember(enumVal.ToString());
            // Inherited attributes are not searched, and only the first match is used.
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);

            return attributes.Length > 0 ? (T)attributes[0] : null;
        }

        /// <summary>
        /// Unlike the other helpers, neither overload of this method is an extension method, so
        /// both are called as ActionSheetExtensions.GetActionSheetItem(value, title).
        /// </summary>
        public static ActionSheetItem<TEnum> GetActionSheetItem<TEnum>(TEnum @enum, string title) where TEnum : Enum
        {
            return new ActionSheetItem<TEnum>(title, @enum, @enum.GetIconName(), null);
        }
        public static ActionSheetItem<TEnum> GetActionSheetItem<TEnum>(TEnum @enum, string title, ActionSheetItemAccessory accessory) where TEnum : Enum
        {
            return new ActionSheetItem<TEnum>(title, @enum, @enum.GetIconName(), accessory);
        }

        public static AlertSheetButtonItems<TEnum> GetAlertSheetItem<TEnum>(this TEnum @enum, string title) where TEnum : Enum
        {
            return AlertSheetButtonItems<TEnum>.CreateFromEnum(title, @enum);
        }

        /// <summary>
        /// Date items get no icon and no accessory, whatever attributes the enum field carries.
        /// </summary>
        public static ActionSheetItem<TEnum> GetActionSheetDateItem<TEnum>(this TEnum @enum, string title) where TEnum : Enum
        {
            return new ActionSheetItem<TEnum>(title, @enum, null, null);
        }
    }
}
