using Engine;

namespace GDK
{
    /// <summary>
    /// A find-pair piece: the resource it pays, with the graphic the board shows for it.
    /// </summary>
    public class GraphicAndResource : Resource
    {
        public string Graphic { get; set; }
    }
}
