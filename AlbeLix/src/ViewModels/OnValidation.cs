/*
 * Declares a validation callback that takes a property name and its value and returns a list of
 * strings.
 */
using System;
using System.Collections.Generic;

namespace AlbeLix.ViewModels
{
    public delegate List<String> OnValidation(string propertyName, object value);
}
