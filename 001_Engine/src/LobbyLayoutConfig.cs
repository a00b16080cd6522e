/*
 * Describes one lobby page by its index and the items placed on it. Each item has a card size, VIP
 * tier, level, unlock cost and filter tags.
 */
using System.Collections.Generic;
using Excel;

namespace Engine
{
    public class LobbyLayoutConfig
    {
        public LobbyLayoutConfig()
        {
        }

        public int PageIndex { get; set; }

        /// <summary>
        /// Stays null until assigned, because the constructor creates no list.
        /// </summary>
        public List<LobbyItem> LobbyItems { get; set; }
    }

    public class LobbyItem
    {
        public LobbyItem()
        {
        }

        public string Name { get; set; }
        public CardSize Size { get; set; }
        public bool IsNew { get; set; }
        public int VIPTier { get; set; }
        public int Level { get; set; }
        public List<string> Filters { get; set; }
        public string MasterySettingName { get; set; }
        public Resource UnlockCost { get; set; }
        public bool IsPromoReleased { get; set; }
    }
}
