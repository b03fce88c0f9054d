namespace RalreLia.Shared.Project.MenuItems
{
    /// <summary>
    /// One value of a configured dropdown (menu) of a module. DisplayName is the dropdown's title,
    /// ItemValue the value shown and stored.
    /// </summary>
    public class MenuItemViewDto
    {
        public int MenuItemId { get; set; }
        public string Module { get; set; }
        public string MenuName { get; set; }
        public string DisplayName { get; set; }
        public string ItemValue { get; set; }
        public string ToolTip { get; set; }
        public string ColorHex { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool HasUpdates { get; set; }

        public MenuItemViewDto()
        {
        }

        public MenuItemViewDto(string module, string menuName, string itemValue)
        {
            Module = module;
            MenuName = menuName;
            ItemValue = itemValue;
        }
    }
}
