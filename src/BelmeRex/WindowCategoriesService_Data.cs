/*
 * Holds one battery capacity setting, reset to 14 by the constructor, Clear and SetDefaults. Load
 * builds a new instance from a file through Serializer, and Save writes the current instance.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using CommonNamespace;
using BelmeRex.Source;

namespace BelmeRex
{
    public class WindowCategoriesService_Data
    {
        public float BatCapacity = 14;

        public
        WindowCategoriesService_Data()
        {
            Clear();
        }

        public void
        Clear()
        {
            BatCapacity = 14;
        }

        public void
        SetDefaults()
        {
            Clear();

            BatCapacity = 14;
        }

        #region 'File I/O'
        public static
        WindowCategoriesService_Data
        Load(
            string  filename)
        {
            // A null result casts to null; any object of another type throws InvalidCastException.
            return (WindowCategoriesService_Data)
                    Serializer.Load(
                            typeof(WindowCategoriesService_Data),
                            filename);
        }

        public bool
        Save(
            string  filename)
        {
            return Serializer.Save(this, filename);
        }

        #endregion
    }
}
