/*
 * Stores flag entries kept in iso-code order and exposes them as a code-keyed dictionary or as an
 * array of codes. Add and RemoveAt re-sort after each change, so the list order follows isoCode
 * after either call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EE
{
    [System.Serializable]
    public class ExperienceEngineFlagData
    {
        public Texture2D flagTexture;
        public string isoCode = "AAA";
        public string countryName = "Name";
    }

    public class ExperienceEngineFlagDataObject : ScriptableObject
    {
        public List<ExperienceEngineFlagData> flags = new List<ExperienceEngineFlagData>();

        public Dictionary<string, ExperienceEngineFlagData> GetFlagsData()
        {
            var flagsData = new Dictionary<string, ExperienceEngineFlagData>();

            foreach (ExperienceEngineFlagData flag in flags)
            {
                // Dictionary.Add throws ArgumentException if two entries share an isoCode, so
                // codes must be unique.
                flagsData.Add(flag.isoCode, flag);
            }

            return flagsData;
        }

        public string[] GetIsoCodes()
        {
            List<string> isoCodes = new List<string>();

            foreach (ExperienceEngineFlagData flag in flags)
            {
                isoCodes.Add(flag.isoCode);
            }

            return isoCodes.ToArray();
        }

        public void Add(ExperienceEngineFlagData flag)
        {
            flags.Add(flag);

            Sort();
        }

        /// <summary>
        /// The index refers to the current sorted order.
        /// </summary>
        public void RemoveAt(int index)
        {
            flags.RemoveAt(index);

            Sort();
        }

        public void Sort()
        {
            // OrderBy is stable, so entries with equal codes keep their relative order. The result
            // is a new list that is assigned back to flags.
            flags = flags.OrderBy(flag => flag.isoCode).ToList();
        }
    }
}
