namespace WelviLin.Desktop.UI;

/// <summary>Age filter entry for the age combo box.</summary>
public sealed record AgeChoice(int Days, string Label);

/// <summary>Size filter entry for the size combo box.</summary>
public sealed record SizeChoice(long Bytes, string Label);
