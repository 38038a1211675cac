/*
 * Lists the stores and platforms that billing can target, plus the editor.
 */
using Uniject;
using Unibill.Impl;

namespace Unibill.Impl
{
    public enum BillingPlatform { GooglePlay, AmazonAppstore, SamsungApps, AppleAppStore, MacAppStore, WindowsPhone8, Windows8_1, UnityEditor }

}
