/// <summary>
/// Lists the cut-scene movies, with None for no movie.
/// </summary>
public enum MovieID
{
  None,
  CutScene01,
  CutScene02,
  CutScene03,
  CutScene04,
  CutScene05,
  CutScene06,
  CutScene07
};
