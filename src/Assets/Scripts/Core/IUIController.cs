// Base of the UI controllers: CoreGameplay initializes them after the systems and sends them the same events.
public class IUIController : ISystem
{
}
