/*
 * Accepts an unlock key when the summed weight of its characters equals a checksum of the given
 * name or of a fixed literal. An empty name or key is rejected.
 */
using System.Linq;
using PrinoTia.Model.Providers.Interfaces;

namespace PrinoTia.Model.Providers;

public class UnlockKeyValidationProvider : IUnlockKeyValidationProvider
{
    public bool ValidateUnlockKey(string name, string key)
    {
        if (string.IsNullOrWhiteSpace(name)) return false;
        if (string.IsNullOrWhiteSpace(key)) return false;
        
        var result    = key.Sum(t => GetValueOfChar(t));
        return result == GetDigitSum(name) || result == GetDigitSum("Obrotia");
    }

    private int GetDigitSum(string s)
    {
        var result = s.Sum(t => t - 'A');
        // Sums below 10, negative ones included, become 50.
        if (result < 10) result = 50;
        return result;
    }

    private int GetValueOfChar(char ch)
    {
        if (ch == 'i' || ch == 'I')
        {
            return 1;
        }

        if (('1' <= ch && ch <= '9') || ch == '0')
        {
            return int.Parse(ch.ToString());
        }

        if (ch is '-' or ' ' or '_')
        {
            return 0;
        }

        // Any other character weighs four times its distance from 'A', e.g. 'C' gives 8.
        return (ch - 'A') * 4;
    }
}
