/*
 * Partial class with a parameterless constructor that does nothing and holds no state of its own.
 */
namespace SupervisorApp.Resources.Fonts
{
    public partial class MaterialDesignIcons   
    {
        public MaterialDesignIcons()
        {

        }
            
    };
}
