/*
 * Profile setting definition with sort order, validation text and a required flag; values are
 * untyped objects, ValueType exposes a Type for them, and multiple values may be allowed.
 */
using System;
using System.Collections.Generic;

namespace RenviTro.Models
{
    public interface IProfileSetting
    {
        int SettingId { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        int SortOrder { get; set; }
        string Validations { get; set; }
        bool Required { get; set; }
        bool? MultipleValuesAllowed { get; set; }
        List<object> Values { get; }
        object Value { get; set; }

        Type ValueType { get; }
    }
}
