/*
 * Holds a serialized list pairing each dice type with a material. The list is built from a type
 * array and searched linearly by type.
 */
using UnityEngine;

namespace EE
{
    [System.Serializable]
    public class ExperienceEngineDiceTypeData
    {
        public DiceType type;
        public Material material;

        public ExperienceEngineDiceTypeData(DiceType targetType)
        {
            type = targetType;
        }

        public Material GetMaterial()
        {
            return material;
        }
    }

    public class ExperienceEngineDiceTypeDataObject : ScriptableObject
    {
        public ExperienceEngineDiceTypeData[] options;

        /// <summary>
        /// Replaces any existing entries. The new entries start with no material assigned.
        /// </summary>
        public void InitOptions(DiceType[] types)
        {
            options = new ExperienceEngineDiceTypeData[types.Length];
            for (int i = 0; i < types.Length; i += 1)
            {
                options[i] = new ExperienceEngineDiceTypeData(types[i]);
            }
        }

        /// <summary>
        /// Returns the first entry whose type matches, or null when none matches, including when
        /// options is empty.
        /// </summary>
        public ExperienceEngineDiceTypeData GetDataFromType(DiceType type)
        {
            for (int i = 0; i < options.Length; i += 1)
            {
                ExperienceEngineDiceTypeData data = options[i];

                if (data.type == type)
                {
                    return data;
                }
            }

            return null;
        }
    }
}
