// Stand-in for the maker's entity marker interface, written from the app's calls.
namespace S4EMobile.Core.Interfaces
{
    /// <summary>Marker for the app's entity models.</summary>
    public interface IEntity
    {
    }
}
