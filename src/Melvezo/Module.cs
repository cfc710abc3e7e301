namespace Melvezo
{
    /// <summary>
    /// Base of the game's modules. GameSystem.RegisterModule fills its [Injection] and
    /// [SceneObject] fields, registers its handler methods and then calls OnRegistered; each frame
    /// it gets FixedUpdate, Update and LastUpdate in module priority order.
    /// </summary>
    public class Module : IModule
    {
        public virtual void OnRegistered()
        {
        }

        public virtual void OnUnregistering()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void LastUpdate()
        {
        }
    }
}
