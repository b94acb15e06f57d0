namespace Board2.API.Dto;

/// <summary>An upload: the file's content and name, its tag values and source links.</summary>
public class CreatePostWithFileRequest
{
    public string[] Tags { get; set; } = [];
    public string[]? Sources { get; set; }
    public required Stream Stream { get; set; }
    public required string FileName { get; set; }
}
