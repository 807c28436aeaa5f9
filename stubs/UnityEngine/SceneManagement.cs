// Stand-in for the Unity engine: scene loading by build index or name. The host registers the
// scenes in build order with Engine.AddScene; a load happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
  public struct Scene
  {
    internal Scene(string name, int buildIndex)
    {
      this.name = name;
      this.buildIndex = buildIndex;
    }

    public string name { get; }
    public int buildIndex { get; }
  }

  public static class SceneManager
  {
    public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

    public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

    public static Scene GetActiveScene() => Engine.ActiveScene;
  }
}
