/// <summary>
/// Lists the rotation modes, including which axes get a random rotation.
/// </summary>
public enum Rotation
{
  NONE,
  MatchTarget,
  Random_X,
  Random_Y,
  Random_Z,
  Random_XY,
  Random_XZ,
  Random_YZ,
  Random_XYZ
}
