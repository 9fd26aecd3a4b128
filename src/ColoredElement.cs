/// <summary>
/// Anything that carries a ball colour index.
/// </summary>
public interface ColoredElement
{
    int GetColor();
}
