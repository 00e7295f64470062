namespace DalraDor.UnityUI
{
    /// <summary>
    /// InputNumberの親 (入力された値を受け取る)
    /// </summary>
    public interface IParentInputNumber
    {
        void OnValueChanged(InputNumber obj, float value);
    }
}
