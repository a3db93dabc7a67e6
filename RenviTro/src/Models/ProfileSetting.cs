/*
 * Turns a settings DTO, whose values arrive as strings, into a typed setting whose allowed values
 * and current values are parsed into T by the TypeDescriptor converter for T. The typed list backs
 * both the object-typed Values view and the single Value accessor, so callers using the
 * non-generic interface see typed data as objects. Conversion skips null entries and silently
 * drops any string that fails to parse.
 */
using RenviTro.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviTro.Models
{
    public class ProfileSetting<T> : IProfileSetting
    {
        public int SettingId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public List<T> AllowedValues { get; set; }
        public string Validations { get; set; }
        public bool Required { get; set; }
        public bool? MultipleValuesAllowed { get; set; }

        public List<T> TypedValues { get; set; }

        /// <summary>
        /// Builds a new list on every read, so adding to or removing from the returned list does
        /// not change TypedValues.
        /// </summary>
        public List<object> Values => TypedValues.Cast<object>().ToList();

        /// <summary>
        /// Reads and writes only the first entry: it throws if TypedValues is empty or null, and
        /// the setter throws InvalidCastException for a value that is not a T.
        /// </summary>
        public object Value { get => TypedValues[0]; set => TypedValues[0] = (T)value; }

        public Type ValueType => typeof(T);

        /// <summary>
        /// Leaves every list null, so Values and Value throw until TypedValues is assigned.
        /// </summary>
        public ProfileSetting()
        {

        }

        public ProfileSetting(ProfileSettingDto settingDto)
        {
            SettingId = settingDto.SettingId;
            Name = settingDto.Name;
            Description = settingDto.Description;
            SortOrder = settingDto.SortOrder;
            AllowedValues = GetAllowedValues(settingDto.AllowedValues);
            Validations = GetValidations(settingDto.Validations);
            Required = settingDto.Required;
            MultipleValuesAllowed = settingDto.MultipleValuesAllowed;
            // TypedValues can be shorter than the DTO's list, because null and unparseable entries
            // are dropped.
            TypedValues = GetValues(settingDto.Values);
            
        }

        private List<T> GetValues(List<string> settingDtoValues)
        {
            return ConvertValues(settingDtoValues);
        }

        private List<T> GetAllowedValues(List<string> dtoAllowedValues)
        {
            return ConvertValues(dtoAllowedValues);
        }

        /// <summary>
        /// The input list must not be null, since the foreach would throw. For bool, ["true", "x",
        /// null] yields [true]: "x" throws inside the try and is discarded, and null is skipped.
        /// </summary>
        private List<T> ConvertValues(List<string> dtoAllowedValues)
        {
            var result = new List<T>();

            foreach (var allowedValue in dtoAllowedValues)
            {
                try
                {
                    var typeConvert = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                    if (allowedValue != null)
                    {
                        var typedValue = (T)typeConvert.ConvertFromString(allowedValue);

                        result.Add(typedValue);
                    }


                }
                catch (Exception)
                {

                }

            }

            return result;
        }

        private string GetValidations(string settingDtoValidations)
        {
            return settingDtoValidations;
        }



    }
}
