/*
 * Serializable data holders for modem scripts. A script carries a name, a description, three
 * integer settings and a list of commands. Each command has a type, a pause, a baud rate, an AT
 * command text and two expected answers. CopyThisToParam copies field values into an existing
 * instance rather than creating a new one.
 */
using System.Collections;

namespace Communications
{
    [System.Serializable]
    public class ModemScriptCmd
    {
        public CmdType _cmdType;
        public int _pause;
        public int _baudRate;
        public string _atCmd;
        public string _atCmdAns1;
        public string _atCmdAns2;

        public ModemScriptCmd()
        {

        }

        public ModemScriptCmd(CmdType cmdType, int pause, int baudRate, string atCmd, string atCmdAns1, string atCmdAns2)
        {
            _cmdType = cmdType;
            _pause = pause;
            _baudRate = baudRate;
            _atCmd = atCmd;
            _atCmdAns1 = atCmdAns1;
            _atCmdAns2 = atCmdAns2;
        }

        /// <summary>
        /// Assigns each field to the target. The strings are immutable, so sharing them between the
        /// two instances is harmless.
        /// </summary>
        public void CopyThisToParam(ModemScriptCmd par)
        {
            par._cmdType = _cmdType;
            par._pause = _pause;
            par._baudRate = _baudRate;
            par._atCmd = _atCmd;
            par._atCmdAns1 = _atCmdAns1;
            par._atCmdAns2 = _atCmdAns2;
        }

        //Тип команды
        public enum CmdType {
            FindModem = 0,     //Попытка обнаружить модем
            Pause,                  //Запросить паузу
            SetBaudRate,            //Установить скорость
            AtCmd,                  //Выполнить АТ-команду
            DisablePin,             //Рассоединить линию
            EnablePin,              //Соединить линию
            ThreePlus,              //Сгенерировать линию 3+
            DialUp,                 //Сгенеировать последовательность для дозвона CBST
            ClearRxBuf,             //Очистить приёмный буфер

            /// <summary>
            /// It follows the nine real types, so its value (9) is their count and can size an
            /// array indexed by type.
            /// </summary>
            SizeCmdType             //Максимальное значение для массива
        }

    }

    [System.Serializable]
    public class ModemScript
    {
        public string _name;
        public string _description;
        /// <summary>
        /// Holds ModemScriptCmd objects. CopyThisToParam casts each entry, so an entry of any other
        /// type throws there.
        /// </summary>
        public ArrayList _cmdArray;
        public int _isStandart;
        public int _isEditable;
        public int _isGsm;

        public ModemScript()
        {
            _name = "name";
            _description = "description";
            _cmdArray = new ArrayList();
        }

        public void CopyThisToParam(ModemScript par)
        {
            par._name = _name;
            par._description = _description;
            par._isStandart = _isStandart;
            par._isEditable = _isEditable;
            par._isGsm = _isGsm;
            // The target's list is emptied and refilled with new command objects, so the two
            // scripts share no command instances. The constructor values are placeholders that
            // CopyThisToParam overwrites at once.
            par._cmdArray.Clear();
            for(int i=0; i < _cmdArray.Count; i++)
            {
                ModemScriptCmd cmd = new ModemScriptCmd(ModemScriptCmd.CmdType.AtCmd, 3000, 9600, "AT", "OK", "0");
                ((ModemScriptCmd)_cmdArray[i]).CopyThisToParam(cmd);
                par._cmdArray.Add(cmd);
            }
        }
    }
}
