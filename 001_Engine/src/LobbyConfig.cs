/*
 * Holds one row of the Lobbies sheet; BundleConfig keeps those with Index above zero, one per
 * index.
 */
using System;

namespace Engine
{
    public class LobbyConfig
    {
        public LobbyConfig()
        {
        }

        public int Index { get; set; }
        public string Filename { get; set; }
        public bool IsRemote { get; set; }
        public bool ScaleBackground { get; set; }
        public int Version { get; set; }
    }
}
