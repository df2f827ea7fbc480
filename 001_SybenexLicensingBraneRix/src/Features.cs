/*
 * Parses a license feature string into a sorted key/value list, splitting it into segments on ';'.
 * A "key=value" segment becomes an entry, and a segment without '=' becomes a key with an empty
 * value. A value holding braced "category:name" groups adds each name as a key, then adds the
 * outer key, all with empty values.
 */
using System;
using System.Collections.Generic;

namespace Sybenex.Licensing.BraneRix
{
    public class Features : SortedList<string, string>
    {
        public void ExtractFeatureInfo(string featureToken)
        {
            string[] allTokens = featureToken.Split(new char[] { ';' });
            for (int iterator = 0; iterator < allTokens.Length; ++iterator)
            {
                if (allTokens[iterator].Contains("="))
                {
                    string[] tmpToken = allTokens[iterator].Split(new char[] { '=' });
                    // For example, "Devices={X:Alpha}{Y:Beta}" adds "Alpha" and "Beta", then
                    // "Devices" if it is absent. Only the text between the first and second '=' is
                    // read as the value.
                    if (tmpToken[1].Contains("{"))
                    {
                        
                        string[] deviceTokens = tmpToken[1].
                            Split(new char[]{'{', '}'}, StringSplitOptions.RemoveEmptyEntries);

                        if (deviceTokens != null)
                        {
                            foreach (string deviceToken in deviceTokens)
                            {
                                if (deviceToken.Contains(":"))
                                {
                                    //find device and device name
                                    string[] deviceInfo = deviceToken.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                    // A group with nothing after ':' is skipped. Add throws on a
                                    // key already in the list, such as a device name seen twice.
                                    if (deviceInfo != null && deviceInfo.Length > 1 && deviceInfo.GetValue(1) != null)
                                    {
                                        object deviceName = deviceInfo.GetValue(1);
                                        string key = deviceName.ToString();
                                        this.Add(key, string.Empty);
                                    }
                                }
                            }

                            if (!this.ContainsKey(tmpToken[0]))
                                this.Add(tmpToken[0], string.Empty);
                        }
                    }
                    else
                        this.Add(tmpToken[0], tmpToken[1]);
                }
                else
                {
                    // An empty segment, such as the one after a trailing ';', becomes an
                    // empty-string key.
                    this.Add(allTokens[iterator], string.Empty);
                }
            }
        }
    }
}
