/*
 * Entities expose an int ID; selectable ones add a name, a selection flag and a toggle.
 */
namespace ELSA.Entities
{
    public interface ISelectableEntity : IEntity
    {
        string Name { get; }
        bool Selected {get; set;}
        void ToggleSelection();
    }

    public interface IEntity
    {
        int ID { get; }
    }
}
