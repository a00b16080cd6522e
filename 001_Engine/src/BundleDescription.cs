/*
 * Describes one content bundle: its name, file, version, preload tiers, lobby, and how it is
 * loaded. LoadType looks up a per-platform override keyed by the static
 * BundleConfig.CurrentPlatform before falling back to the base value. IsIncluded filters on that
 * platform-resolved value, and GetURL joins the bundle's URL parts into one address.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class BundleDescription
    {
        public BundleDescription()
        {
        }

        protected string loadType;
        protected Dictionary<Platform, string> loadTypeOverrides = new Dictionary<Platform, string>();
        protected Dictionary<Provider, string> providerData = new Dictionary<Provider, string>();

        // unity3d bundle name
        public string Name { get; set; }
        
        // rest of URL
        public string BaseURL { get; set; }

        public string URLOptions { get; set; }
        
        // filename prefix
        public string FileName { get; set; }

        // Version number.
        public int Version { get; set; }

        // Tiers.
        public int PreloadLevel { get; set; }
        public int PreloadVIPLevel { get; set; }

        // If this is populated the bundle will never unload once
        // it is locked and the other named bundle is unlocked.
        public string UnlockPackageName { get; set; }

        // enable/disable tournaments for context navigation
        public bool DisableTournaments { get; set; }

        /// <summary>
        /// The getter picks an override for BundleConfig.CurrentPlatform when one exists. With a
        /// base of "Local", overrides of {Android: "Remote"} and Android as the current platform,
        /// it returns "Remote"; the setter only changes the base value.
        /// </summary>
        public string LoadType
        {
            get
            {
                if (LoadTypeOverrides.ContainsKey(BundleConfig.CurrentPlatform))
                {
                    return LoadTypeOverrides[BundleConfig.CurrentPlatform];
                }
                return loadType;
            }
            set
            {
                loadType = value;
            }
        }

        public Dictionary<Platform, string> LoadTypeOverrides
        {
            get
            {
                return loadTypeOverrides;
            }
            set
            {
                loadTypeOverrides = value;
            }
        }

        public Dictionary<Provider, string> ProviderData
        {
            get
            {
                return providerData;
            }
            set
            {
                providerData = value;
            }
        }

        public string Description { get; set; }

        public int Lobby { get; set; }
        public bool StartUnlocked { get; set; }

        // the view type for the bundle
        public ViewType ViewType { get; set; }

        /// <summary>
        /// Concatenates the parts with no separators added. BaseURL "base/", platformFolder "ios/"
        /// and FileName "Slots" give "base/ios/slots".
        /// </summary>
        public string GetURL(string platformFolder, string versionFolder)
        {
            return BaseURL + platformFolder + FileName.ToLower();
        }

        /// <summary>
        /// LOCAL and REMOTE compare the platform-resolved LoadType, case-sensitively, with "Local"
        /// or "Remote". An enum value outside the three cases throws ArgumentException.
        /// </summary>
        public bool IsIncluded(IncludedBundles includes)
        {
            switch (includes)
            {
                case IncludedBundles.ALL:
                    return true;
                case IncludedBundles.LOCAL:
                    return LoadType == "Local";
                case IncludedBundles.REMOTE:
                    return LoadType == "Remote";
                default:
                    throw new ArgumentException("Unknown includes", includes.ToString());
            }
        }

        public string ReleaseDate { get; set; }
    }
}
