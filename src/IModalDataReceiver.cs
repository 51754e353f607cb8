/// <summary>
/// Contract for anything that accepts a data object of type TData through SetData.
/// </summary>
public interface IModalDataReceiver<TData>
{
    void SetData(TData data);
}
