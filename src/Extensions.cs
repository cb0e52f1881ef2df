using System;

/// <summary>
/// Money text for labels: whole numbers under 1000, then thousands, millions and up with a suffix,
/// e.g. 5350 gives "5.35K" and 56700000 gives "56.7M"; without decimals 5350 gives "5K".
/// </summary>
public static class Extensions
{
    static string[] symbols = { "", "K", "M", "B", "T" };

    public static string ToSymbol(this double value, bool showDecimals = true)
    {
        int power = 0;
        while (Math.Abs(value) >= 1000)
        {
            value /= 1000;
            power++;
        }
        if (power == 0 || !showDecimals)
        {
            return Math.Truncate(value) + symbol(power);
        }
        // Three significant digits, cut rather than rounded so 999999 stays "999K".
        double scale = Math.Abs(value) < 10 ? 100 : Math.Abs(value) < 100 ? 10 : 1;
        return (Math.Truncate(value * scale) / scale) + symbol(power);
    }

    // After T the suffixes run aa, ab, ... az, ba, ...
    static string symbol(int power)
    {
        if (power < symbols.Length)
        {
            return symbols[power];
        }
        int index = power - symbols.Length;
        return "" + (char)('a' + index / 26) + (char)('a' + index % 26);
    }
}
