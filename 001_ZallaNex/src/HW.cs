/*
 * Drives the board's discrete I/O through one GPIO handle and two ADC channels, all held in static
 * fields. Initialize opens the GPIO controller and sets the direction and starting level of the
 * pins it uses. It then configures and opens both ADC channels, and Shutdown closes whatever
 * handles were obtained. Between those two calls, the public methods switch the relay and LEDs,
 * read the digital inputs and DIP switches, select RS232 or RS485 and the RS485 direction per
 * port, and drive or sample the FT6K reset, IO and flow-control lines. Analogue readings become
 * floats through fixed linear formulas, and the SoC temperature comes from one of two native calls
 * chosen by SoC type.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZallaNex
{
    /// <summary>
    /// All state lives in static fields, so the process has one shared hardware setup, and every
    /// pin object is created once when the class is first touched. Each method assumes Initialize
    /// has already filled hGPIO and the ADC handles.
    /// </summary>
    public static class HW
    {
        #region DLL Functions
        /// <summary>
        /// Both entry points come from the same native library. GetSoCTemperature calls only the
        /// one that matches the reported SoC family and passes its raw unsigned result straight
        /// back to the caller.
        /// </summary>
        [DllImport(@"dll\TdxHwUtility.dll", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern UInt32 iMX6_GetSocTemp();
        [DllImport(@"dll\TdxHwUtility.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 Vybrid_GetSocTemp();
        #endregion

        #region GPIO Definition
        // GPIOB
        private static gpio.uIo pin_DO = new gpio.uIo(73, 32);
        /// <summary>
        /// DI1 and DI2 are set up as inputs and are read only through GetDIState, which maps id 0
        /// to DI1 and id 1 to DI2.
        /// </summary>
        private static gpio.uIo pin_DI1 = new gpio.uIo(74, 32);
        private static gpio.uIo pin_DI2 = new gpio.uIo(72, 32);
        /// <summary>
        /// The four switch pins carry weights 1, 2, 4 and 8, in that order, when GetDipSwitch
        /// combines them into one number, so their order here matters.
        /// </summary>
        private static gpio.uIo pin_DIP_SW1 = new gpio.uIo(76, 32);
        private static gpio.uIo pin_DIP_SW2 = new gpio.uIo(78, 32);
        private static gpio.uIo pin_DIP_SW3 = new gpio.uIo(80, 32);
        private static gpio.uIo pin_DIP_SW4 = new gpio.uIo(82, 32);
        /// <summary>
        /// Each two-colour LED uses an R and G pin pair that SetLed always writes together. Red
        /// lights R only, green lights G only and orange lights both, so both pins of a pair must
        /// stay outputs.
        /// </summary>
        private static gpio.uIo pin_LED_STATUS_R = new gpio.uIo(44, 32);
        private static gpio.uIo pin_LED_STATUS_G = new gpio.uIo(46, 32);
        private static gpio.uIo pin_LED_USER_R = new gpio.uIo(48, 32);
        private static gpio.uIo pin_LED_USER_G = new gpio.uIo(50, 32);
        private static gpio.uIo pin_LED_COM1_R = new gpio.uIo(52, 32);
        private static gpio.uIo pin_LED_COM1_G = new gpio.uIo(54, 32);
        private static gpio.uIo pin_LED_COM2_R = new gpio.uIo(56, 32);
        private static gpio.uIo pin_LED_COM2_G = new gpio.uIo(58, 32);
        /// <summary>
        /// These indicator pins are single-colour: SetLed drives them low for Led_Off and high for
        /// any other state. pin_LED_DO is the one selected by LedType.Led_RELAY.
        /// </summary>
        private static gpio.uIo pin_LED_DI1 = new gpio.uIo(60, 32);
        private static gpio.uIo pin_LED_DI2 = new gpio.uIo(62, 32);
        private static gpio.uIo pin_LED_DO = new gpio.uIo(64, 32);

        // GPIOA
        private static gpio.uIo pin_COM1_Mode = new gpio.uIo(34, 32);
        /// <summary>
        /// The Mode pin of each port is written by UART_SetMode (low for RS232, high otherwise),
        /// and the RW pin by RS485_SetDir (low for Read, high otherwise). COM2 has its own Mode and
        /// RW pair.
        /// </summary>
        private static gpio.uIo pin_COM1_RW = new gpio.uIo(32, 32);
        private static gpio.uIo pin_COM2_Mode = new gpio.uIo(25, 32);
        private static gpio.uIo pin_COM2_RW = new gpio.uIo(27, 32);
        /// <summary>
        /// CTS is an input sampled by LON_GetCTS, and RTS is an output driven by LON_SetRTS.
        /// Initialize leaves RTS low.
        /// </summary>
        private static gpio.uIo pin_UART_CTS = new gpio.uIo(28, 32);
        private static gpio.uIo pin_UART_RTS = new gpio.uIo(30, 32);
        private static gpio.uIo pin_UART_CTS_2 = new gpio.uIo(90, 32);
        private static gpio.uIo pin_UART_RTS_2 = new gpio.uIo(86, 32);

        // GPIOD
        private static gpio.uIo pin_FT6K_Reset = new gpio.uIo(57, 32);
        /// <summary>
        /// Initialize makes IO0 to IO2 outputs and IO3 and IO4 inputs. LON_SetIO reads that
        /// direction back at run time, so it decides which IO ids can be written.
        /// </summary>
        private static gpio.uIo pin_FT6K_IO0 = new gpio.uIo(61, 32);
        private static gpio.uIo pin_FT6K_IO1 = new gpio.uIo(66, 32);
        private static gpio.uIo pin_FT6K_IO2 = new gpio.uIo(68, 32);
        private static gpio.uIo pin_FT6K_IO3 = new gpio.uIo(70, 32);
        private static gpio.uIo pin_FT6K_IO4 = new gpio.uIo(71, 32);

        // GPIO3
        private static gpio.uIo pin165 = new gpio.uIo(165, 32);
        private static gpio.uIo pin167 = new gpio.uIo(167, 32);

        /// <summary>
        /// Initialize sets these pins as inputs according to the SoC type: all four for i.MX6S and
        /// unknown types, but only pin51 and pin53 on VF50 and VF61.
        /// </summary>
        private static gpio.uIo pin51 = new gpio.uIo(51, 32);
        private static gpio.uIo pin53 = new gpio.uIo(53, 32);
        private static gpio.uIo pin29 = new gpio.uIo(29, 32);
        private static gpio.uIo pin37 = new gpio.uIo(37, 32);

        /// <summary>
        /// Initialize's loop sets every pin in this array as a plain input. No other method in this
        /// class touches these pins.
        /// </summary>
        private static gpio.uIo[] pin_Unused = {
                                                new gpio.uIo(45, 32),
                                                new gpio.uIo(79, 32),
                                                new gpio.uIo(85, 32),
                                                new gpio.uIo(97, 32),
                                                new gpio.uIo(101, 32),
                                                new gpio.uIo(103, 32),
                                                new gpio.uIo(133, 32),
                                               };
        #endregion

        #region Const Define
        /// <summary>
        /// Sets the range of GetDIState: only ids 0 and 1 pass its bounds check, and anything else
        /// returns false without touching the hardware.
        /// </summary>
        public const Int32 NUM_DI = 2;
        /// <summary>
        /// Matches the four DIP switch pins. GetDipSwitch(bit) accepts bits 0 to 3 through explicit
        /// cases rather than through this constant.
        /// </summary>
        public const Int32 NUM_DIP_SW = 4;
        #endregion

        #region Enums
        /// <summary>
        /// Selects one of the five FT6K pins for LON_SetIO and LON_GetIO. An integer cast to this
        /// enum outside 0 to 4 reaches their default branch and returns -1.
        /// </summary>
        public enum FT6KIO
        {
            IO0 = 0,
            IO1 = 1,
            IO2 = 2,
            IO3 = 3,
            IO4 = 4
        }

        /// <summary>
        /// Two-colour LEDs treat Led_On and Led_Green the same way, through SetLed's final else
        /// branch. Single-colour LEDs treat every value except Led_Off as on.
        /// </summary>
        public enum LedState
        {
            Led_Off = 0,
            Led_On = 1,
            Led_Green = 2,
            Led_Red = 3,
            Led_Orange = 4
        }

        /// <summary>
        /// Led_RELAY drives only the indicator pin, not the relay output itself. SetRelay and
        /// SetLed are separate calls, so the indicator follows the relay only if the caller updates
        /// both.
        /// </summary>
        public enum LedType
        {
            Led_STATUS = 0,
            Led_USER = 1,
            Led_COM1 = 2,
            Led_COM2 = 3,
            Led_DI1 = 4,
            Led_DI2 = 5,
            Led_RELAY = 6
        }

        /// <summary>
        /// RS485_SetDir writes Read as a low level on the port's RW pin and Write as high.
        /// Initialize leaves both ports in the Read level.
        /// </summary>
        public enum RS485Dir
        {
            Read = 0,
            Write = 1
        }

        /// <summary>
        /// UART_SetMode writes RS232 as a low level on the port's Mode pin and any other value as
        /// high. The low level Initialize sets therefore starts both ports in RS232 mode.
        /// </summary>
        public enum UartMode
        {
            RS232 = 0,
            RS485 = 1
        }

        /// <summary>
        /// Logical port identifiers. GetCOMPortName maps COM1 to the name "COM2" and COM2 to
        /// "COM3", so these values cannot be passed directly as system port names.
        /// </summary>
        public enum UartPort
        {
            COM1 = 0,
            COM2 = 1
        }
        #endregion

        #region Variables
        /// <summary>
        /// GPIO controller handle, zero until Initialize sets it. Every pin method passes it
        /// through without checking, so calls made before Initialize go to the gpio layer with a
        /// zero handle.
        /// </summary>
        private static IntPtr hGPIO = IntPtr.Zero;
        /// <summary>
        /// Handles for the temperature (ADC1) and voltage (ADC2) channels. The two readers return
        /// 0.0 while their handle is zero, and Shutdown releases only non-zero handles.
        /// </summary>
        private static IntPtr hADCTemp = IntPtr.Zero;
        private static IntPtr hADCVolt = IntPtr.Zero;
        /// <summary>
        /// Four-byte buffers that Adc_Read fills through a pinned pointer. Being static, each keeps
        /// the last raw value written into it between calls.
        /// </summary>
        private static Int32 AdcTempData = 0;
        private static Int32 AdcVoltData = 0;
        #endregion

        #region Initialization
        /// <summary>
        /// Returns 0 on success, -1 if the GPIO controller does not open, -2 on the first failing
        /// ADC step and -255 if any call throws. Steps run in order and stop at the first failure,
        /// so a negative result can leave some pins configured and some handles set.
        /// </summary>
        public static Int32 Initialize()
        {
            try
            {
                // Initialize GPIO
                hGPIO = gpio.Gpio_Init(null);
                // Without an open controller none of the pin calls below could work, so the method
                // returns -1 before touching any pin.
                if (gpio.Gpio_Open(hGPIO) == false)
                {
                    return -1;
                }
                // Output
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DO);
                // Each pin follows the same order: it is switched to GPIO function, then given a
                // direction, and outputs are then driven to a defined level. Setting the level
                // before the direction would not leave the output in a known state.
                gpio.Gpio_SetDir(hGPIO, pin_DO, gpio.tIoDirection.ioOutput);
                // The relay output starts low, which is the same level SetRelay(false) writes.
                gpio.Gpio_SetLevel(hGPIO, pin_DO, gpio.tIoLevel.ioLow);
                // Input
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DI1);
                // Inputs get no level call. Their value is read later by GetDIState.
                gpio.Gpio_SetDir(hGPIO, pin_DI1, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DI2);
                gpio.Gpio_SetDir(hGPIO, pin_DI2, gpio.tIoDirection.ioInput);

                // LED
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_STATUS_R);
                // Every LED pin starts low, which is the Led_Off pattern in SetLed for both
                // single-colour and two-colour LEDs.
                gpio.Gpio_SetDir(hGPIO, pin_LED_STATUS_R, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_R, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_STATUS_G);
                gpio.Gpio_SetDir(hGPIO, pin_LED_STATUS_G, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_G, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_USER_R);
                gpio.Gpio_SetDir(hGPIO, pin_LED_USER_R, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_R, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_USER_G);
                gpio.Gpio_SetDir(hGPIO, pin_LED_USER_G, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_G, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_COM1_R);
                gpio.Gpio_SetDir(hGPIO, pin_LED_COM1_R, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_R, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_COM1_G);
                gpio.Gpio_SetDir(hGPIO, pin_LED_COM1_G, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_G, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_COM2_R);
                gpio.Gpio_SetDir(hGPIO, pin_LED_COM2_R, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_R, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_COM2_G);
                gpio.Gpio_SetDir(hGPIO, pin_LED_COM2_G, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_G, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_DI1);
                gpio.Gpio_SetDir(hGPIO, pin_LED_DI1, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_DI1, gpio.tIoLevel.ioLow);

                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_DI2);
                gpio.Gpio_SetDir(hGPIO, pin_LED_DI2, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_DI2, gpio.tIoLevel.ioLow);

                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_LED_DO);
                gpio.Gpio_SetDir(hGPIO, pin_LED_DO, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_LED_DO, gpio.tIoLevel.ioLow);

                // COM1/2 Mode
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_COM1_Mode);
                gpio.Gpio_SetDir(hGPIO, pin_COM1_Mode, gpio.tIoDirection.ioOutput);
                // A low Mode level starts COM1 in the state UART_SetMode uses for RS232.
                gpio.Gpio_SetLevel(hGPIO, pin_COM1_Mode, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_COM1_RW);
                gpio.Gpio_SetDir(hGPIO, pin_COM1_RW, gpio.tIoDirection.ioOutput);
                // A low RW level is the Read direction in RS485_SetDir, so the port starts in Read
                // even if RS485 mode is later selected.
                gpio.Gpio_SetLevel(hGPIO, pin_COM1_RW, gpio.tIoLevel.ioLow);

                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_COM2_Mode);
                gpio.Gpio_SetDir(hGPIO, pin_COM2_Mode, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_COM2_Mode, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_COM2_RW);
                gpio.Gpio_SetDir(hGPIO, pin_COM2_RW, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_COM2_RW, gpio.tIoLevel.ioLow);

                // COM1 Flow Control
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_UART_CTS);
                // CTS is an input, and RTS is an output started low, the same level
                // LON_SetRTS(false) writes.
                gpio.Gpio_SetDir(hGPIO, pin_UART_CTS, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_UART_RTS);
                gpio.Gpio_SetDir(hGPIO, pin_UART_RTS, gpio.tIoDirection.ioOutput);
                gpio.Gpio_SetLevel(hGPIO, pin_UART_RTS, gpio.tIoLevel.ioLow);

                // The SoC type returned here decides how many of pin51, pin53, pin29 and pin37
                // become inputs. GetSoCTemperature reads SysConfig.SocType instead, so the two
                // rely on separate accessors.
                SysConfig.eSoc soc = SysConfig.Cop_GetSoc();
                switch (soc)
                {
                    case SysConfig.eSoc.Soc_IMX6S:
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin51);
                        gpio.Gpio_SetDir(hGPIO, pin51, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin53);
                        gpio.Gpio_SetDir(hGPIO, pin53, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin29);
                        gpio.Gpio_SetDir(hGPIO, pin29, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin37);
                        gpio.Gpio_SetDir(hGPIO, pin37, gpio.tIoDirection.ioInput);
                        break;
                    // VF50 and VF61 configure only pin51 and pin53, while pin29 and pin37 keep
                    // whatever setting they had before.
                    case SysConfig.eSoc.Soc_VF50:
                    case SysConfig.eSoc.Soc_VF61:
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin51);
                        gpio.Gpio_SetDir(hGPIO, pin51, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin53);
                        gpio.Gpio_SetDir(hGPIO, pin53, gpio.tIoDirection.ioInput);
                        break;
                    // Any other SoC value, i.MX6D included, gets the same four-pin setup as
                    // i.MX6S.
                    default:
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin51);
                        gpio.Gpio_SetDir(hGPIO, pin51, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin53);
                        gpio.Gpio_SetDir(hGPIO, pin53, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin29);
                        gpio.Gpio_SetDir(hGPIO, pin29, gpio.tIoDirection.ioInput);
                        gpio.Gpio_ConfigureAsGpio(hGPIO, pin37);
                        gpio.Gpio_SetDir(hGPIO, pin37, gpio.tIoDirection.ioInput);
                        break;
                }

                // The DIP switches are inputs with no level set. GetDipSwitch reads them on every
                // call, so a switch change shows up without re-initialising.
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DIP_SW1);
                gpio.Gpio_SetDir(hGPIO, pin_DIP_SW1, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DIP_SW2);
                gpio.Gpio_SetDir(hGPIO, pin_DIP_SW2, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DIP_SW3);
                gpio.Gpio_SetDir(hGPIO, pin_DIP_SW3, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_DIP_SW4);
                gpio.Gpio_SetDir(hGPIO, pin_DIP_SW4, gpio.tIoDirection.ioInput);

                // FT6000H
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_FT6K_Reset);
                gpio.Gpio_SetDir(hGPIO, pin_FT6K_Reset, gpio.tIoDirection.ioOutput);
                // The reset line rests low here. LON_Reset raises it for about 20 ms and then
                // returns it to this level.
                gpio.Gpio_SetLevel(hGPIO, pin_FT6K_Reset, gpio.tIoLevel.ioLow);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_FT6K_IO0);
                // IO0 to IO2 get an output direction without an explicit level, while IO3 and IO4
                // become inputs. LON_SetIO therefore returns -1 for IO3 and IO4 unless their
                // direction is changed elsewhere.
                gpio.Gpio_SetDir(hGPIO, pin_FT6K_IO0, gpio.tIoDirection.ioOutput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_FT6K_IO1);
                gpio.Gpio_SetDir(hGPIO, pin_FT6K_IO1, gpio.tIoDirection.ioOutput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_FT6K_IO2);
                gpio.Gpio_SetDir(hGPIO, pin_FT6K_IO2, gpio.tIoDirection.ioOutput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_FT6K_IO3);
                gpio.Gpio_SetDir(hGPIO, pin_FT6K_IO3, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_FT6K_IO4);
                gpio.Gpio_SetDir(hGPIO, pin_FT6K_IO4, gpio.tIoDirection.ioInput);

                // A second CTS/RTS pair, set up as input and output. No method in this class reads
                // or drives it after this point.
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_UART_CTS_2);
                gpio.Gpio_SetDir(hGPIO, pin_UART_CTS_2, gpio.tIoDirection.ioInput);
                gpio.Gpio_ConfigureAsGpio(hGPIO, pin_UART_RTS_2);
                gpio.Gpio_SetDir(hGPIO, pin_UART_RTS_2, gpio.tIoDirection.ioOutput);

                // Each pin in pin_Unused is switched to GPIO function and made an input, in array
                // order.
                foreach (gpio.uIo io in pin_Unused)
                {
                    gpio.Gpio_ConfigureAsGpio(hGPIO, io);
                    gpio.Gpio_SetDir(hGPIO, io, gpio.tIoDirection.ioInput);
                }

                // Initialize ADC
                hADCTemp = adc.Adc_Init("ADC1");
                // ADC1 backs GetCaseTemperature. It is given 12-bit resolution and 8-sample
                // averaging, stored to the registry, before it is opened, and any failing step
                // returns -2 with earlier handles still set.
                if (adc.Adc_SetConfigInt(hADCTemp, "BitResolution", 12, TdxCommon.ParamStorageType.StoreToRegistry) == false)
                {
                    return -2;
                }
                if (adc.Adc_SetConfigInt(hADCTemp, "AvgSamples", 8, TdxCommon.ParamStorageType.StoreToRegistry) == false)
                {
                    return -2;
                }
                if (adc.Adc_Open(hADCTemp) == false)
                {
                    return -2;
                }
                // ADC2 backs GetSupplyVoltage with the same resolution, averaging and storage
                // settings. A failure here returns -2 even though GPIO and ADC1 are already open,
                // and Shutdown can still release them.
                hADCVolt = adc.Adc_Init("ADC2");
                if (adc.Adc_SetConfigInt(hADCVolt, "BitResolution", 12, TdxCommon.ParamStorageType.StoreToRegistry) == false)
                {
                    return -2;
                }
                if (adc.Adc_SetConfigInt(hADCVolt, "AvgSamples", 8, TdxCommon.ParamStorageType.StoreToRegistry) == false)
                {
                    return -2;
                }
                if (adc.Adc_Open(hADCVolt) == false)
                {
                    return -2;
                }

                // Reached only after GPIO and both ADC channels opened successfully.
                return 0;
            }
            catch
            {
                // Any exception from the gpio, adc or SysConfig calls ends up here. Steps already
                // completed are not undone, and calling Shutdown releases any handles that were
                // set.
                return -255;
            }
        }
        #endregion
        #region Shutdown   
        /// <summary>
        /// Releases each of the three handles only if it is non-zero, so Shutdown works after a
        /// partial Initialize. Each handle is closed before it is deinitialised, and exceptions are
        /// not caught here.
        /// </summary>
        public static void Shutdown()
        {
            if (hGPIO != IntPtr.Zero)
            {
                gpio.Gpio_Close(hGPIO);
                gpio.Gpio_Deinit(hGPIO);
            }
            if (hADCTemp != IntPtr.Zero)
            {
                adc.Adc_Close(hADCTemp);
                adc.Adc_Deinit(hADCTemp);
            }
            if (hADCVolt != IntPtr.Zero)
            {
                adc.Adc_Close(hADCVolt);
                adc.Adc_Deinit(hADCVolt);
            }

        }
        #endregion
        #region Methods

        /// <summary>
        /// Drives the relay output pin high for true and low for false. Exceptions are swallowed,
        /// so the caller gets no sign of failure, and the relay indicator LED is not changed.
        /// </summary>
        public static void SetRelay(bool state)
        {
            try
            {
                if (state)
                {
                    gpio.Gpio_SetLevel(hGPIO, pin_DO, gpio.tIoLevel.ioHigh);
                }
                else
                {
                    gpio.Gpio_SetLevel(hGPIO, pin_DO, gpio.tIoLevel.ioLow);
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Returns the level of DI1 (id 0) or DI2 (id 1) as a bool. Any level other than low counts
        /// as true; an out-of-range id or an exception returns false, which looks the same as a low
        /// input.
        /// </summary>
        public static bool GetDIState(int id)
        {
            if (id < 0 || id >= NUM_DI)
            {
                return false;
            }

            try
            {
                // The bounds check above leaves only 0 and 1, so the else branch always means DI2.
                if (id == 0)
                {
                    if (gpio.Gpio_GetLevel(hGPIO, pin_DI1) == gpio.tIoLevel.ioLow)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (gpio.Gpio_GetLevel(hGPIO, pin_DI2) == gpio.tIoLevel.ioLow)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Translates an LED and a state into pin levels. A LedType value with no matching case
        /// falls out of the switch without changing any pin, and exceptions are swallowed.
        /// </summary>
        public static void SetLed(LedType led, LedState state)
        {
            try
            {
                switch (led)
                {
                    // Single-colour LEDs: Led_Off drives the pin low, and every other state,
                    // including Led_Red or Led_Orange, drives it high.
                    case LedType.Led_RELAY:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_DO, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_DO, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case LedType.Led_DI1:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_DI1, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_DI1, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case LedType.Led_DI2:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_DI2, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_DI2, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    // Two-colour pattern used by the STATUS, USER, COM1 and COM2 LEDs: Off writes
                    // R low and G low, Red writes R high and G low, and Orange writes both high.
                    case LedType.Led_STATUS:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Red)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Orange)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_G, gpio.tIoLevel.ioHigh);
                        }
                        else
                        {
                            // Both Led_On and Led_Green land here and light only the green half.
                            // For example, SetLed(Led_USER, Led_On) writes R low and G high.
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_STATUS_G, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case LedType.Led_USER:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Red)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Orange)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_G, gpio.tIoLevel.ioHigh);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_USER_G, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case LedType.Led_COM1:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Red)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Orange)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_G, gpio.tIoLevel.ioHigh);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM1_G, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case LedType.Led_COM2:
                        if (state == LedState.Led_Off)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Red)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_G, gpio.tIoLevel.ioLow);
                        }
                        else if (state == LedState.Led_Orange)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_R, gpio.tIoLevel.ioHigh);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_G, gpio.tIoLevel.ioHigh);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_R, gpio.tIoLevel.ioLow);
                            gpio.Gpio_SetLevel(hGPIO, pin_LED_COM2_G, gpio.tIoLevel.ioHigh);
                        }
                        break;
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Builds a 0 to 15 value from the four switches, adding weight 1, 2, 4 or 8 for each
        /// switch that reads high, and returns -1 if a read throws.
        /// </summary>
        public static Int32 GetDipSwitch()
        {
            Int32 val = 0;

            try
            {
                // For example, with SW1 and SW3 high and SW2 and SW4 low, val becomes 1 + 4 = 5;
                // with all four high it becomes 15.
                if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW1) == gpio.tIoLevel.ioHigh)
                {
                    val++;
                }
                if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW2) == gpio.tIoLevel.ioHigh)
                {
                    val += 2;
                }
                if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW3) == gpio.tIoLevel.ioHigh)
                {
                    val += 4;
                }
                if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW4) == gpio.tIoLevel.ioHigh)
                {
                    val += 8;
                }
                return val;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns 1 if the chosen switch (bit 0 to 3 for SW1 to SW4) reads high, and 0 otherwise.
        /// An invalid bit and a thrown exception both return -1, so the caller cannot tell them
        /// apart.
        /// </summary>
        public static Int32 GetDipSwitch(Int32 bit)
        {
            Int32 val = 0;
            try
            {
                switch (bit)
                {
                    case 0:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW1) == gpio.tIoLevel.ioHigh)
                        {
                            val = 1;
                        }
                        break;
                    case 1:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW2) == gpio.tIoLevel.ioHigh)
                        {
                            val = 1;
                        }
                        break;
                    case 2:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW3) == gpio.tIoLevel.ioHigh)
                        {
                            val = 1;
                        }
                        break;
                    case 3:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_DIP_SW4) == gpio.tIoLevel.ioHigh)
                        {
                            val = 1;
                        }
                        break;
                    // Any bit outside 0 to 3, for example 4 or -1, is reported as -1 without
                    // reading a pin.
                    default:
                        val = -1;
                        break;
                }
                return val;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Sets the selected port's Mode pin low for RS232 and high for any other mode value.
        /// Returns 0 on success, and -1 for an unknown port or when the gpio call throws.
        /// </summary>
        public static Int32 UART_SetMode(UartPort port, UartMode mode)
        {

            try
            {
                switch (port)
                {
                    case UartPort.COM1:
                        if (mode == UartMode.RS232)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM1_Mode, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM1_Mode, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case UartPort.COM2:
                        if (mode == UartMode.RS232)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM2_Mode, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM2_Mode, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    // Only COM1 and COM2 have Mode pins, so any other UartPort value is rejected
                    // before a pin is written.
                    default:
                        return -1;
                }
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Sets the selected port's RW pin low for Read and high for any other direction value.
        /// Returns 0, or -1 for an unknown port or a thrown exception; the pin level has effect
        /// only while that port is in RS485 mode.
        /// </summary>
        public static Int32 RS485_SetDir(UartPort port, RS485Dir dir)
        {
            try
            {
                switch (port)
                {
                    case UartPort.COM1:
                        if (dir == RS485Dir.Read)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM1_RW, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM1_RW, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    case UartPort.COM2:
                        if (dir == RS485Dir.Read)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM2_RW, gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_COM2_RW, gpio.tIoLevel.ioHigh);
                        }
                        break;
                    default:
                        return -1;
                }
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Converts a logical port to a system port name one number higher: COM1 gives "COM2" and
        /// COM2 gives "COM3". Any other value returns an empty string, so callers must check for it
        /// before opening a port.
        /// </summary>
        public static String GetCOMPortName(UartPort port)
        {
            try
            {
                switch (port)
                {
                    case UartPort.COM1:
                        return "COM2";
                    case UartPort.COM2:
                        return "COM3";
                    default:
                        return "";
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Reads one Int32 from ADC2 and scales it to a float. The result is 0.0 when ADC2 has no
        /// handle or a call throws, so 0.0 is both a failure value and a possible reading.
        /// </summary>
        public unsafe static float GetSupplyVoltage()
        {
            try
            {
                if (hADCVolt != IntPtr.Zero)
                {
                    float voltage = 0.0f;
                    // The fixed statement pins the static buffer so the native read can write its
                    // 4 bytes through a stable address. The raw value is read from the field only
                    // after the pin is released.
                    fixed (Int32* pAdcData = &AdcVoltData)
                    {
                        adc.Adc_Read(hADCVolt, (IntPtr)pAdcData, 4);
                    }
                    // The raw value is divided by 1,000,000 and then multiplied by 50/3. For
                    // example, a raw 1,200,000 becomes 1.2, then 1.2 × 50 / 3 = 20.0.
                    voltage = (float)AdcVoltData / 1000000.0f;
                    voltage = voltage * 50.0f / 3.0f;
                    return voltage;
                }
            }
            catch
            {
                ;
            }
            return 0.0f;
        }

        /// <summary>
        /// Reads one Int32 from ADC1 and maps it linearly to a float, where a lower raw value gives
        /// a higher result. It returns 0.0 with no handle or on an exception, and that value is
        /// also a possible reading.
        /// </summary>
        public unsafe static float GetCaseTemperature()
        {
            try
            {
                if (hADCTemp != IntPtr.Zero)
                {
                    float voltage = 0.0f;
                    fixed (Int32* pAdcData = &AdcTempData)
                    {
                        adc.Adc_Read(hADCTemp, (IntPtr)pAdcData, 4);
                    }
                    voltage = (float)AdcTempData / 1000000.0f;
                    // The scaled value is subtracted from 1.8455 and the difference divided by
                    // 0.01123. For example, a raw 1,620,000 gives 1.62, then 0.2255, then about
                    // 20.08; a raw 1,845,500 gives 0, and anything larger gives a negative result.
                    voltage = 1.8455f - voltage;
                    voltage = voltage / 0.01123f;
                    return voltage;
                }
            }
            catch
            {
                ;
            }
            return 0.0f;
        }

        /// <summary>
        /// Picks the native reader by SysConfig.SocType: i.MX6D and i.MX6S use iMX6_GetSocTemp,
        /// while VF50 and VF61 use Vybrid_GetSocTemp. Any other type or an exception, such as a
        /// missing library, returns 0.
        /// </summary>
        public static UInt32 GetSoCTemperature()
        {
            try
            {
                switch (SysConfig.SocType)
                {
                    case SysConfig.eSoc.Soc_IMX6D:
                    case SysConfig.eSoc.Soc_IMX6S:
                        return iMX6_GetSocTemp();
                    case SysConfig.eSoc.Soc_VF50:
                    case SysConfig.eSoc.Soc_VF61:
                        return Vybrid_GetSocTemp();
                    default:
                        return 0;
                }

            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes high for true and low for false, but only if the pin currently reads back as an
        /// output. It returns 0 on success, and -1 for an input pin, an unknown id or a thrown
        /// exception.
        /// </summary>
        public static Int32 LON_SetIO(FT6KIO io, bool state)
        {
            try
            {
                switch (io)
                {
                    case FT6KIO.IO0:
                        // Checking the direction first keeps the method from writing a level onto
                        // a pin configured as an input. With Initialize's setup, IO3 and IO4
                        // always return -1 from here.
                        if (gpio.Gpio_GetDir(hGPIO, pin_FT6K_IO0) == gpio.tIoDirection.ioOutput)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_IO0, (state == true) ? gpio.tIoLevel.ioHigh : gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            return -1;
                        }
                        break;
                    case FT6KIO.IO1:
                        if (gpio.Gpio_GetDir(hGPIO, pin_FT6K_IO1) == gpio.tIoDirection.ioOutput)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_IO1, (state == true) ? gpio.tIoLevel.ioHigh : gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            return -1;
                        }
                        break;
                    case FT6KIO.IO2:
                        if (gpio.Gpio_GetDir(hGPIO, pin_FT6K_IO2) == gpio.tIoDirection.ioOutput)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_IO2, (state == true) ? gpio.tIoLevel.ioHigh : gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            return -1;
                        }
                        break;
                    case FT6KIO.IO3:
                        if (gpio.Gpio_GetDir(hGPIO, pin_FT6K_IO3) == gpio.tIoDirection.ioOutput)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_IO3, (state == true) ? gpio.tIoLevel.ioHigh : gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            return -1;
                        }
                        break;
                    case FT6KIO.IO4:
                        if (gpio.Gpio_GetDir(hGPIO, pin_FT6K_IO4) == gpio.tIoDirection.ioOutput)
                        {
                            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_IO4, (state == true) ? gpio.tIoLevel.ioHigh : gpio.tIoLevel.ioLow);
                        }
                        else
                        {
                            return -1;
                        }
                        break;
                    default:
                        return -1;
                }
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns 1 if the chosen FT6K pin reads high and 0 otherwise, for inputs and outputs
        /// alike. An unknown id or a thrown exception returns -1.
        /// </summary>
        public static Int32 LON_GetIO(FT6KIO io)
        {
            try
            {
                switch (io)
                {
                    case FT6KIO.IO0:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_FT6K_IO0) == gpio.tIoLevel.ioHigh)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    case FT6KIO.IO1:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_FT6K_IO1) == gpio.tIoLevel.ioHigh)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    case FT6KIO.IO2:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_FT6K_IO2) == gpio.tIoLevel.ioHigh)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    case FT6KIO.IO3:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_FT6K_IO3) == gpio.tIoLevel.ioHigh)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    case FT6KIO.IO4:
                        if (gpio.Gpio_GetLevel(hGPIO, pin_FT6K_IO4) == gpio.tIoLevel.ioHigh)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    default:
                        return -1;
                }

            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Drives the flow-control output high for true and low for false, returning 0. If the gpio
        /// call throws it returns -1, and the pin level is then unknown.
        /// </summary>
        public static Int32 LON_SetRTS(bool state)
        {
            try
            {
                if (state == true)
                {
                    gpio.Gpio_SetLevel(hGPIO, pin_UART_RTS, gpio.tIoLevel.ioHigh);
                }
                else
                {
                    gpio.Gpio_SetLevel(hGPIO, pin_UART_RTS, gpio.tIoLevel.ioLow);
                }
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns true only when the CTS input reads high. A low level and a thrown exception both
        /// return false.
        /// </summary>
        public static bool LON_GetCTS()
        {
            try
            {
                return (gpio.Gpio_GetLevel(hGPIO, pin_UART_CTS) == gpio.tIoLevel.ioHigh) ? true : false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Pulses the FT6K reset line high and then low, blocking the calling thread for the pulse.
        /// Unlike the other methods it catches nothing, so gpio exceptions reach the caller,
        /// possibly with the line left high.
        /// </summary>
        public static void LON_Reset()
        {
            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_Reset, gpio.tIoLevel.ioHigh);
            // Thread.Sleep gives a pulse of at least 20 ms; the actual width can be longer,
            // depending on the scheduler.
            Thread.Sleep(20);
            gpio.Gpio_SetLevel(hGPIO, pin_FT6K_Reset, gpio.tIoLevel.ioLow);
        }
        #endregion
    }
}
