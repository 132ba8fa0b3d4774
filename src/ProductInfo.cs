/*
 * Describes one product edition as a record holding its name, slug, purpose, planned price and
 * three feature flags, together with a shared version string and a separate launch-preference
 * record.
 */
using System;

namespace WelviLin.Desktop
{
    public sealed record ProductInfo(
        string Name,
        string Slug,
        string Purpose,
        string PlannedPrice,
        bool Cleanup,
        bool Apps,
        bool Storage)
    {
        public const string Version = "0.2.0-beta.1";

        /// <summary>
        /// Builds a new record on every access; this edition turns on only the Apps flag.
        /// </summary>
        public static ProductInfo Current => new(
            Name: "AppLift",
            Slug: "applift",
            Purpose: "A clearer view of your applications.",
            PlannedPrice: "$49.99",
            Cleanup: false,
            Apps: true,
            Storage: false);
    }

    internal sealed record LaunchPreference(
        string InstallationId,
        bool ShareFirstLaunch,
        bool Attempted);
}
