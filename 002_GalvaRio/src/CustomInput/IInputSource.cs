/*
 * Declares the input contracts. InputStatus names the four states a key can be in. IInputSource
 * lets InputReaction objects be bound to and unbound from a source. IKeyInputProcessor answers
 * down, up and hold queries for a key looked up by name.
 */
namespace GalvaRio.CustomInput
{
    /// <summary>
    /// empty is 0, so a default-initialised InputStatus means no input.
    /// </summary>
    public enum InputStatus
    {
        empty = 0,
        down = 1,
        hold = 2,
        up = 3
    }

    /// <summary>
    /// 定義何謂輸入源。會有會先Bind 跟 Unbind 都是三個步驟
    /// 1. 處理Bind/Unbind InputReaction 連結 InputReaction
    /// 2. 有沒有InputReaction需要通知更新
    /// 3. 確認呼叫顯示用的UI
    /// </summary>
    /// <typeparam name="T">InputReaction(s)</typeparam>
    public interface IInputSource<T> where T : InputReaction
    {
        /// <param name="reaction"></param>
        void BindReaction(T reaction);

        /// <param name="reaction"></param>
        void UnbindReaction(T reaction);
    }

    /// <summary>
    /// Input source for keyboard handle
    /// </summary>
    public interface IKeyInputProcessor
    {
        bool GetKeyDown(string keyName);

        bool GetKeyUp(string keyName);

        bool GetKeyHold(string keyName);
    }
}
