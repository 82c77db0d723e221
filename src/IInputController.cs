/// <summary>
/// A source of moves for one BlockManager, which calls UpdateInput every frame until game over.
/// </summary>
public interface IInputController
{
	void UpdateInput();
}
