using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// The client's helpers (not Engine.Utilities.Util): credit texts, the store link, the network.
/// </summary>
public static class Util
{
    /// <summary>
    /// The links the game opened. There is no browser here: a link is kept and printed.
    /// </summary>
    public static List<string> OpenedUrls { get; } = new List<string>();

    /// <summary>
    /// How many decimals an amount shows.
    /// </summary>
    public enum DecimalFormat
    {
        NoDecimals
    }

    /// <summary>
    /// Whole credits with thousands separators (12,345), or abbreviated (12.3K, 4.5M, 6B), with a
    /// "$" in front when asked.
    /// </summary>
    public static string CreditFormat(double credits, bool abbreviate, bool displayCurrencySymbol, DecimalFormat decimals = DecimalFormat.NoDecimals)
    {
        string text = credits.ToString("n0");
        if (abbreviate)
        {
            string[] suffixes = { "K", "M", "B" };
            for (int i = suffixes.Length; i > 0; i--)
            {
                double unit = System.Math.Pow(1000, i);
                if (System.Math.Abs(credits) >= unit)
                {
                    text = (credits / unit).ToString("0.#") + suffixes[i - 1];
                    break;
                }
            }
        }
        return displayCurrencySymbol ? "$" + text : text;
    }

    /// <summary>
    /// A meter's amount: in whole thousands (1,235K) or millions (12M) when asked and the amount
    /// reaches one, else whole credits; rounded to the nearest.
    /// </summary>
    public static string CreditFormat(double credits, bool roundToThousand, bool roundToMillion, DecimalFormat decimals, bool displayCurrencySymbol)
    {
        string text = credits.ToString("n0");
        if (roundToMillion && System.Math.Abs(credits) >= 1000000)
        {
            text = (credits / 1000000).ToString("n0") + "M";
        }
        else if (roundToThousand && System.Math.Abs(credits) >= 1000)
        {
            text = (credits / 1000).ToString("n0") + "K";
        }
        return displayCurrencySymbol ? "$" + text : text;
    }

    /// <summary>
    /// The name of the machine on the screen, or an empty string when no machine is loaded.
    /// </summary>
    public static string GetMachineName()
    {
        SimpleMachineRoot root = Object.FindObjectOfType<SimpleMachineRoot>();
        return root != null ? root.GetMachineName() : string.Empty;
    }

    /// <summary>
    /// A copy of the prefab as a child of parent, at the prefab's own local position and scale.
    /// </summary>
    public static GameObject InstantiateOnParent(GameObject prefab, Transform parent)
    {
        GameObject go = Object.Instantiate(prefab);
        go.transform.parent = parent;
        go.transform.localPosition = prefab.transform.localPosition;
        go.transform.localScale = prefab.transform.localScale;
        return go;
    }

    public static void OpenURL(string url)
    {
        OpenedUrls.Add(url);
        Debug.Log("Open URL: " + url);
    }

    /// <summary>
    /// Whether the device is online: the real check, unless the host or a test has set it (false
    /// plays offline).
    /// </summary>
    public static bool? Online { get; set; }

    public static bool NetworkAvailable()
    {
        return Online ?? NetworkInterface.GetIsNetworkAvailable();
    }

    /// <summary>
    /// The device's first IPv4 address, or an empty string when it has none.
    /// </summary>
    public static string GetIpAddress()
    {
        foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                return address.ToString();
            }
        }
        return string.Empty;
    }
}
