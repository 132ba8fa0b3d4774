using System.Globalization;

namespace WelviLin.Desktop.Common;

/// <summary>Byte counts as the review list shows them.</summary>
public static class DisplaySize
{
    static readonly string[] Units = { "KB", "MB", "GB", "TB" };

    /// <summary>Whole bytes under 1024, else one decimal in steps of 1024 up to TB.</summary>
    public static string Bytes(long bytes)
    {
        if (bytes < 1024)
        {
            return bytes + " B";
        }

        double value = bytes;
        var unit = -1;
        while (value >= 1024 && unit < Units.Length - 1)
        {
            value /= 1024;
            unit++;
        }

        return value.ToString("0.0", CultureInfo.InvariantCulture) + " " + Units[unit];
    }
}
