/*
 * Builds a new RematchGameService per call in a fresh child container with no bindings of its own,
 * so its injections come from the parent.
 */
using Zenject;

public class CustomRematchGameServiceFactory : IFactory<IRematchGameService>
{
    [Inject]
    private DiContainer _container;

    public IRematchGameService Create()
    {

        var subContainer = _container.CreateSubContainer();//scoped
        return subContainer.Instantiate<RematchGameService>();
    }
}
