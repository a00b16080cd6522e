/*
 * Data holder for one lobby carousel entry: its carousel kind, its experiment and variant, the
 * prefab and image to show, and its item names.
 */
namespace Engine
{
    public class LobbyCarouselItem
    {
        public LobbyCarouselItem()
        {
        }

        public CarouselType CarouselType { get; set; }
        public string Experiment { get; set; }
        public int Variant { get; set; }
        public string CarouselPrefab { get; set; }
        public string CarouselImage { get; set; }
        public string ItemName { get; set; }
        public string FriendlyName { get; set; }
    }
}
