/*
 * Represents a menu entry with a type, group, value, display order, visibility flag and icon code,
 * and it can nest further entries in Items to form a tree.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Configuration.DTO
{
    public class GenericMenuItemDto
    {
        public int MenuItemId { get; set; }
        public string MenuType { get; set; }
        public string MenuGroup { get; set; }
        public string ItemValue { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsVisible { get; set; }
        public List<GenericMenuItemDto> Items { get; set; }
        public string FontIconCode { get; set; }

        public GenericMenuItemDto()
        {
            Items = new List<GenericMenuItemDto>();
        }
        /// <summary>
        /// Both constructors create an empty Items list, so children can be added without a null
        /// check. This one leaves DisplayOrder at 0 and IsVisible false.
        /// </summary>
        public GenericMenuItemDto(string itemValue, int id)
        {
            ItemValue = itemValue;
            MenuItemId = id;
            Items = new List<GenericMenuItemDto>();
        }
    }
}
