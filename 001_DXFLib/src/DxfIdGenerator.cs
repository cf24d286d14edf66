/*
 * Each read of NextId returns the next decimal string, starting at "1", and advances the counter.
 */
namespace DXFLib {
  /// <summary>
  /// 現バージョンではシンプルに一意の数値を発行するジェネレータ
  /// </summary>
  public class DxfIdGenerator {
    private long nextId = 1;
    public string NextId {
      get {
        var next = nextId.ToString();
        nextId++;
        return next;
      }
    }
  }
}
