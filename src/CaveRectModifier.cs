/// <summary>
/// Named set of ratio, camera size, cave rectangle offsets and lantern adjustments.
/// </summary>
public struct CaveRectModifier
{
  public string Name;
  public float Ratio;
  public float CameraSize;
  public int CaveRectDyMin;
  public int CaveRectDyMax;
  public int CaveRectCircleDy;
  public float LanternExtraDx;
  public float LanternExtraDy;
  public float LanternScale;
}
