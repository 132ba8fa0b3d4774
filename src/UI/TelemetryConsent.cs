/*
 * Asks the user once whether a first-launch notice may be shared, and keeps the answer in
 * launch.json beside the log's folder, together with a random installation id and an attempted
 * flag. ShowIfNeeded loads that record and shows the Yes/No dialog only when no record can be
 * read, saving the new record at once. When sharing is allowed and no send has been attempted yet,
 * it first saves the record flagged as attempted and only then starts SendAsync in the background,
 * which posts the notice and logs any failure.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace WelviLin.Desktop.UI;

/// <summary>Asks once whether one anonymous first-launch notice may be shared, and sends it once.</summary>
internal static class TelemetryConsent
{
    const string DefaultEndpoint = "https://telemetry.welvilin.example/first-launch";

    public static void ShowIfNeeded(Window owner, ProductInfo product)
    {
        // The product's folder is the one that holds the log's folder.
        var path = Path.Combine(Path.GetDirectoryName(DesktopDiagnostics.LogDirectory)!, "launch.json");
        // A missing, unreadable or malformed file all come back as null here, so each of them
        // leads to the question being asked.
        var preference = Load(path);
        if (preference is null)
        {
            var answer = MessageBox.Show(
                owner,
                "Share one anonymous notice of this first launch with WelviLin? It holds only a " +
                "random installation id, the product and its version.",
                "WelviLin " + product.Name,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            preference = new LaunchPreference(Guid.NewGuid().ToString(), answer == MessageBoxResult.Yes, false);
            Save(path, preference);
        }

        // Marked as attempted before sending, so the notice is sent at most once.
        if (preference.ShareFirstLaunch && !preference.Attempted && Save(path, preference with { Attempted = true }))
        {
            // The discarded task cannot fault unobserved, because SendAsync catches every
            // exception itself.
            _ = Task.Run(() => SendAsync(preference.InstallationId, product.Slug));
        }
    }

    static LaunchPreference? Load(string path)
    {
        try
        {
            return JsonSerializer.Deserialize<LaunchPreference>(File.ReadAllText(path));
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns false instead of throwing, so a failed save of the attempted flag keeps the notice
    /// from being sent.
    /// </summary>
    static bool Save(string path, LaunchPreference preference)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, JsonSerializer.Serialize(preference));
            return true;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            DesktopDiagnostics.Write("Launch preference not saved", e.ToString());
            return false;
        }
    }

    static async Task SendAsync(string installationId, string slug)
    {
        try
        {
            using var client = new HttpClient();
            // The environment variable overrides the built-in endpoint when it is set.
            var endpoint = Environment.GetEnvironmentVariable("WELVILIN_TELEMETRY_URL") ?? DefaultEndpoint;
            using var response = await client.PostAsJsonAsync(
                endpoint, new { installationId, slug, ProductInfo.Version });
            response.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            // A failed share is only logged: the notice is optional and shows no dialog.
            DesktopDiagnostics.Write("First-launch notice not sent", e.ToString());
        }
    }
}
