namespace Board2.Shared.Models;

/// <summary>A country by its two-letter ISO code.</summary>
public record CountryInfo(string ISO, string Name);
