namespace AddinBase.Interface
{
    /// <summary>
    /// Entry contract a host add-in implements; Init is expected before Process.
    /// </summary>
    public interface IAddin
    {
        /// <summary>
        /// 初期化処理
        /// </summary>
        void Init();

        /// <summary>
        /// 編集開始時の処理
        /// </summary>
        void Process();
    }
}
