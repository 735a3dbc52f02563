/// <summary>
/// Pairs an id string with an Artifact string; both are public fields.
/// </summary>
public struct ArtifactItem
{
    public string id;
    public string Artifact;
}
