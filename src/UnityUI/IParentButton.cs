namespace DalraDor.UnityUI
{
    /// <summary>
    /// SelectButtonの親 (押されたボタンを受け取る)
    /// </summary>
    public interface IParentButton
    {
        void OnButtonDown(SelectButton obj);
    }
}
