/*
 * Dialog that edits up to eight slave entries held in _devList. The constructor maps each
 * OneSlaveDevice in gridSlaves to a slot by its grid position. On load, SetValues copies each
 * slot's entry and its 1-based number into the control. OK copies the controls back into
 * _devList.Slaves and closes with true, and callers then read DevList.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelmeRex
{
  public partial class   WindowWindowCategoriesSettings_DevList : Window
  {
    internal BelmeRex.Modem.ModemDevice_Slaves DevList { get { return _devList; } }

    private BelmeRex.Controls.OneSlaveDevice[] _slaves = new BelmeRex.Controls.OneSlaveDevice[8];
    private BelmeRex.Modem.ModemDevice_Slaves _devList = new BelmeRex.Modem.ModemDevice_Slaves();


    public WindowWindowCategoriesSettings_DevList()
    {
      InitializeComponent();

      try
      {
        for (int childInd = 0; childInd < gridSlaves.Children.Count; childInd++)
        {
          if (gridSlaves.Children != null && gridSlaves.Children[childInd].GetType() == typeof(BelmeRex.Controls.OneSlaveDevice))
          {
            int nrow;
            BelmeRex.Controls.OneSlaveDevice ctrl = (BelmeRex.Controls.OneSlaveDevice)gridSlaves.Children[childInd];

            // Slot index = row × column count + column. With two columns, a control in row 1,
            // column 1 goes to slot 3 and is shown as slave 4. With no ColumnDefinitions the count
            // is 0, so each control's slot equals its column.
            nrow = Grid.GetRow(ctrl) * gridSlaves.ColumnDefinitions.Count + Grid.GetColumn(ctrl);

            // Controls whose position maps outside slots 0–7 are ignored, and a later control at
            // the same slot replaces an earlier one.
            if (nrow >= 0 && nrow < _slaves.Length)
            {
              _slaves[nrow] = ctrl;
            }
          }
        }
      }
      catch (Exception)
      {
      }

    }

    internal void SetValues()
    {
      try
      {
        for (int nSlave = 0; nSlave < _slaves.Length; nSlave++)
        {
          if (_slaves[nSlave] != null)
          {
            _slaves[nSlave].SetValues(nSlave + 1, _devList.Slaves[nSlave]);
          }
        }

      }
      catch (Exception)
      {
      }


    }

    private void buttonOk_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        for (int nSlave = 0; nSlave < _slaves.Length; nSlave++)
        {
          if (_slaves[nSlave] != null)
          {
            // If a control throws, the slots before it have already been written back, and the
            // catch keeps the dialog open without a message.
            _slaves[nSlave].GetValues(_devList.Slaves[nSlave]);
          }
        }

        this.DialogResult = true;
      }
      catch (Exception)
      {
      }

    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      SetValues();
    }
  }
}
