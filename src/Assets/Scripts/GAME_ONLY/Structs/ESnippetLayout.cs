/// <summary>
/// Three snippet layouts; StoryL is zero, so it is the default.
/// </summary>
public enum ESnippetLayout
{
	StoryL,
	StoryR,
	Feature
}
