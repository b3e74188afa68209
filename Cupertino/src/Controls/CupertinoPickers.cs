using Avalonia.Controls;

namespace Cupertino.Controls;

/// <summary>The Cupertino date picker: Avalonia's wheel DatePicker under its own style key.</summary>
public class CupertinoDatePicker : DatePicker
{
}

/// <summary>The Cupertino time picker: Avalonia's wheel TimePicker under its own style key.</summary>
public class CupertinoTimePicker : TimePicker
{
}
