using System;
using System.IO;

using Echelon.LNS.Interop;

namespace GarlaTia.DevicePlugIn
{
    /// <summary>
    /// The half that keeps the file with the device in the LNS database: one extension record under
    /// EXT_KEY, holding [update flag, reboot flag, XML file].
    /// </summary>
    public abstract partial class XMLBaseConfig
    {
        //============================================================================
        // LoadFromLNS
        // Legge il file dal DB LNS; restituisce 1 se il record manca o non è valido
        // e i parametri sono stati impostati ai valori di default
        //============================================================================
        public int LoadFromLNS(ref LcaAppDevice device)
        {
            try
            {
                byte[] record = (byte[])device.Extensions.ItemByKey(EXT_KEY).Value;

                dataStream.SetLength(0);
                dataStream.Write(record, 2, record.Length - 2);
                if (ReadXML(null))
                {
                    deviceUpdateRequired = (record[0] != 0);
                    deviceRebootRequired = (record[1] != 0);
                    ResetModifiedFlag();
                    return 0;
                }
            }
            catch
            {
            }

            // The defaults are not in the database yet, so they count as modified.
            DefaultConfig();
            return 1;
        }

        //============================================================================
        // SaveToLNS
        // Salva il file nel DB LNS; se è cambiato dall'ultimo caricamento o
        // salvataggio va scritto nel device. Restituisce -1 in caso di errore
        //============================================================================
        public int SaveToLNS(ref LcaAppDevice device)
        {
            try
            {
                if (NeedToSave())
                {
                    deviceUpdateRequired = true;
                    // The firmware takes the network settings of sys_config.xml at boot only.
                    deviceRebootRequired |= (this is SysConfig);
                }

                LcaExtension record;
                byte[] data = new byte[dataStream.Length + 2];
                try
                {
                    record = device.Extensions.ItemByKey(EXT_KEY);
                }
                catch
                {
                    record = device.Extensions.Add(EXT_KEY);
                }
                data[0] = (byte)(deviceUpdateRequired ? 1 : 0);
                data[1] = (byte)(deviceRebootRequired ? 1 : 0);
                dataStream.Seek(0, SeekOrigin.Begin);
                dataStream.Read(data, 2, (int)dataStream.Length);
                record.Value = data;

                ResetModifiedFlag();
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        //============================================================================
        // ResetDeviceUpdateFlag
        // Il file è stato scritto nel device: azzera il flag anche nel DB LNS
        //============================================================================
        public void ResetDeviceUpdateFlag(ref LcaAppDevice device)
        {
            LcaExtension record = device.Extensions.ItemByKey(EXT_KEY);
            byte[] data = (byte[])record.Value;

            deviceUpdateRequired = false;
            data[0] = 0;
            record.Value = data;
        }
    }
}
