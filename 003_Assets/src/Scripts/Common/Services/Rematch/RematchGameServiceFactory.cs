/*
 * Empty Zenject factory type producing IRematchGameService, with no behaviour of its own.
 */
using Zenject;

public class RematchGameServiceFactory : Factory<IRematchGameService>
{
}
