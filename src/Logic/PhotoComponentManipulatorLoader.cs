/*
 * Registers one object with the controller under every manipulator role it implements, then walks
 * on to the objects it supplies and its child controls. Each interface test is separate, so an
 * object that is both a selector and a view is added as both. Manipulators supplied by an
 * ILoadableManipulator go through the same checks, including this recursion. For a Windows Forms
 * control, each child control is visited depth first, so calling this on a form registers every
 * nested manipulator control inside it.
 */
using System.Windows.Forms;

namespace JRadarBrowser.Logic
{
    /// <summary>
    /// Rejestruje manipulatory zdjęć w kontrolerze komponentów
    /// </summary>
    public class PhotoComponentManipulatorLoader
    {

        /// <summary>
        /// Ładuje manipulatory zdjęć
        /// </summary>
        /// <param name="controler">Referencja do singletona kontrolera manipulatorów</param>
        /// <param name="obj">Manipulator</param>
        public static void LoadManipulators(PhotoComponentControler controler, object obj)
        {
            // GetType is called on obj, so obj must not be null; each nested object passed back in
            // must not be null either.
            if (typeof(IPhotoComponentDestroyer).IsAssignableFrom(obj.GetType()))
            {
                controler.AddDestroyer((IPhotoComponentDestroyer)obj);
            }
            if (typeof(IPhotoComponentFactory).IsAssignableFrom(obj.GetType()))
            {
                controler.AddFactory((IPhotoComponentFactory)obj);
            }
            if (typeof(IPhotoComponentParameter).IsAssignableFrom(obj.GetType()))
            {
                controler.AddParameterControl((IPhotoComponentParameter)obj);
            }
            if (typeof(IPhotoComponentSelector).IsAssignableFrom(obj.GetType()))
            {
                controler.AddSelector((IPhotoComponentSelector)obj);
            }
            if (typeof(IPhotoComponentView).IsAssignableFrom(obj.GetType()))
            {
                controler.AddViewControl((IPhotoComponentView)obj);
            }
            if (typeof(ILoadableManipulator).IsAssignableFrom(obj.GetType()))
            {
                foreach (object o in (((ILoadableManipulator)obj).RetrieveManipulators()))
                {
                    LoadManipulators(controler, o);
                }
            }
            // This check runs after the role checks, so a control that is itself a manipulator is
            // registered before its children, in the order of its Controls collection.
            if (typeof(Control).IsAssignableFrom(obj.GetType()))
            {
                Control ctrl = (Control)obj;
                if (ctrl.Controls != null)
                {
                    if (ctrl.Controls.Count > 0)
                    {
                        foreach (Control c in ctrl.Controls)
                        {
                            LoadManipulators(controler, c);
                        }
                    }
                }
            }
        }
    }
}
