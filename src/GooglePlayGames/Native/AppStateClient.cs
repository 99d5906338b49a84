/*
 * Declares an internal client that saves and loads app state by slot.
 */
namespace GooglePlayGames.Native
{
  internal interface AppStateClient
  {
    void UpdateState(int slot, byte[] data, BasicApi.OnStateLoadedListener listener);
    void LoadState(int slot, BasicApi.OnStateLoadedListener listener);
  }
}
