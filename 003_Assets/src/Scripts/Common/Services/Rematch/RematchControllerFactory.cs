/*
 * Empty Zenject factory type producing IRematchController, with no behaviour of its own.
 */
using Zenject;

public class RematchControllerFactory : Factory<IRematchController>
{
}
