/*
 * Event arguments carrying a settable text Message for a failed ad load.
 */
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdFailedToLoadEventArgs()
        {
        }
        public string Message { get; set; }
    }
}
