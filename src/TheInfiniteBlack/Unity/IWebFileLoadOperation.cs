using System.Collections;

namespace TheInfiniteBlack.Unity
{
  /// <summary>
  /// A web file load as its callers see it; a coroutine can yield on it until it is done.
  /// </summary>
  public interface IWebFileLoadOperation : IEnumerator
  {
    string fileAlias { get; }
    string fileText { get; }
    bool wwwLoadSuccess { get; }
    string wwwError { get; }
    bool IsDone();
  }
}
