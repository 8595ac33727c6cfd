/*
 * Transfer object that holds one resource key and a list of culture-name/value pairs, where the
 * entry named after the invariant culture holds the default. Add and AddDefaultValue throw if the
 * culture already has an entry, while TryAdd returns false instead. The getters look for the one
 * entry with an exact culture name and return its value, or null if there is none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Talsara.Validation;

namespace Talsara.Localization
{
    [Serializable]
    [DataContract(IsReference = true)]
    public sealed class LocalizationPoco : DtoBase
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public List<LocalizedValueDto> LocalizedValues { get; set; }


        public LocalizationPoco()
        {
            // The list starts empty so adding works at once. Deserializing with
            // DataContractSerializer does not run constructors, so the list can still be null when
            // the data lacks it.
            LocalizedValues = new List<LocalizedValueDto>();
        }

        public void AddDefaultValue(string value, string cultureName)
        {
            var any = LocalizedValues.Any(lv => lv.Culture == CultureInfo.InvariantCulture.Name);

            if (any)
            {
                throw new System.InvalidOperationException(string.Format("Kann keine default Werte hinzufügen, wenn diese bereits vorhanden sind: {0}!", CultureInfo.InvariantCulture.Name));

            }
            LocalizedValues.Add(new LocalizedValueDto()
                                    {
                                        Culture = CultureInfo.InvariantCulture.Name,
                                        Value = value
                                    });

            // The value is stored twice, as the default and under cultureName. For example,
            // AddDefaultValue("Save", "en-US") leaves two entries, invariant and en-US, both
            // "Save". If cultureName is the invariant name, Add throws after the default has
            // already been added.
            Add(value, cultureName);
        }
        public void Add(string value, string cultureName)
        {
            var any = LocalizedValues.Any(lv => lv.Culture == cultureName);

            if (any)
            {
                throw new System.InvalidOperationException(string.Format("Kann keine default Werte hinzufügen, wenn diese bereits vorhanden sind: {0}!", cultureName));
            }
            DoAdd(value, cultureName);
        }

        public bool TryAdd(string value, string cultureName)
        {
            // All returns true on an empty list, so the first TryAdd always adds its value.
            bool all = LocalizedValues.All(lv => lv.Culture != cultureName);

            if (all)
            {
                DoAdd(value, cultureName);
                return true;
            }

            return false;
        }

        public string GetDefaultTranslation()
        {
            if (LocalizedValues == null)
            {
                return null;
            }
            // SingleOrDefault throws if two entries share the culture. The add methods refuse
            // duplicates, but a list that is assigned directly or deserialized is not checked.
            var localizedValueDto = LocalizedValues.SingleOrDefault(lv => lv.Culture == CultureInfo.InvariantCulture.Name);
            if (localizedValueDto == null)
            {
                return null;
            }
            return localizedValueDto.Value;
        }
        public string GetTranslation(CultureInfo culture)
        {
            if (culture == null)
            {
                return GetDefaultTranslation();
            }
            // The lookup uses the exact culture name with no fallback: a value stored under "de"
            // is not found for "de-DE".
            return GetTranslation(culture.Name);
        }
        public string GetTranslation(string cultureName)
        {

            var localizedValueDto = LocalizedValues.SingleOrDefault(lv => lv.Culture == cultureName);
            if (localizedValueDto == null)
            {
                return null;
            }
            return localizedValueDto.Value;
        }

        /// <summary>
        /// This is the shared append step and does no duplicate check; Add and TryAdd do that check
        /// before calling it.
        /// </summary>
        private void DoAdd(string value, string cultureName)
        {
            LocalizedValues.Add(new LocalizedValueDto()
                                    {
                                        Culture = cultureName,
                                        Value = value
                                    });
        }
    }
}
