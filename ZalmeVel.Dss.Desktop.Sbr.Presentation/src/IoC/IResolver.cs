/*
 * The lookup side of the container: services receive it to fetch registered instances by type.
 */
namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.IoC
{
    public interface IResolver
    {
        T Get<T>();
    }
}
