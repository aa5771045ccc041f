/*
 * Creates a new RematchController through the injected container on every Create call.
 */
using Zenject;

public class CustomRematchControllerFactory : IFactory<IRematchController>
{
    [Inject]
    private DiContainer _Container;

    public IRematchController Create()
    {
        return _Container.Instantiate<RematchController>();
    }
}
