/*
 * Drives the serial boot-mode commands for an RX64M target as polled state machines:
 * synchronization, ID authentication mode acquisition, area erase and programming. Each command
 * method is called repeatedly, and the shared field RX64M_Sts selects which step runs on that
 * call. Every step change goes through RX64M_command_change_status, which also calls StartTimer. A
 * command call returns 0 while it is still in progress, 1 when the target's reply confirms it, and
 * 128 after a serial error, timeout, negative reply or exception, with the reason left in
 * vfFSMErrorHandle. Frames are built in the shared RX64M_TX_Buf and written through vfCOMHandle,
 * replies are copied into RX64M_RX_Buf, and the programming command hands each 256-byte data block
 * to Rx64M_Programming_Boot.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace M5FlashLib
{
    public partial class FSMBoot
    {
        /// <summary>
        /// Runs one step per call: it sends the fixed six-byte synchronization frame, waits, reads
        /// the reply and judges it. Returns 0 while pending, 1 when byte 3 of the reply is 0x00,
        /// and 128 on any failure.
        /// </summary>
        private ushort RX64M_Synchronization_Cmd()
        {
            // Stays 0 for every step that only advances or keeps waiting, which tells the caller
            // to call again.
            ushort function_return_value = default;
            int SerialRxByteCount = 0;
            byte nextStatus;
            int waitTime;

            // An exception is shown to the user and the method returns 128.
            try
            {
                // RX64M_Sts is shared with the other RX64M commands, and these methods change it
                // only through RX64M_command_change_status.
                switch (RX64M_Sts)
                {
                    // The frame never changes, so its check byte is fixed in advance. Bytes 1..3
                    // sum to 0x00 + 0x01 + 0x00 = 0x01, and adding 0xFF gives 0x100, whose low
                    // byte is zero.
                    case 0:
                        // Frame de envio para S/W ID Authentication OFF / Write Protect OFF
                        RX64M_TX_Buf = new byte[6];
                        RX64M_TX_Buf[0] = 0x01; //SOH_RX_Master --> S/W == Master
                        RX64M_TX_Buf[1] = 0x00;
                        RX64M_TX_Buf[2] = 0x01;
                        RX64M_TX_Buf[3] = 0x00; //cmd_sta_send                     --> S/W
                        RX64M_TX_Buf[4] = 0xFF; // chk RX64M_TX_Buf[1]+RS_Buf(2)   --> S/W
                        RX64M_TX_Buf[5] = 0x03; //EOT

                        // The frame is written before RX64M_command_change_status runs, and that
                        // method calls StartTimer after the write.
                        vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                        // Actualizo parámetros de la tarea
                        nextStatus = 1;
                        RX64M_command_change_status(ref nextStatus);
                        break;
                    case 1:
                        // Esperar 100 ms para la respuesta RX631
                        waitTime = 100;
                        // Each call returns 0 until WaitTimer returns true. Only then does the
                        // state move to step 2 and reading begin.
                        if (WaitTimer(ref waitTime))
                        {
                            nextStatus = 2;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else
                        {
                            // Continuar esperando la respuesta
                        }
                        break;

                    // Step 2 polls the port on each call. A negative count is a port error, six or
                    // more bytes count as a reply, and fewer bytes leave the state at 2 so the
                    // next call reads again, until the 2000 ms timeout check below fails the
                    // command.
                    case 2:
                        // Evaluar si llego respuesta del RX631
                        SerialRxByteCount = vfCOMHandle.fSerialRead();

                        // Error en puerto serie
                        if (SerialRxByteCount < 0)
                        {
                            vfFSMErrorHandle = "RX64M Synchronization Command\r\nSerial - General error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // Slave contestó
                        if (SerialRxByteCount >= 6)
                        {
                            // Guardar repsuesta del Slave en el buffer de trbajo
                            RX64M_RX_Buf = new byte[(SerialRxByteCount - 1) + 1];

                            // Copies exactly SerialRxByteCount bytes from the port buffer; for
                            // example, a 7-byte reply fills indices 0..6.
                            var loopTo = Convert.ToUInt32(SerialRxByteCount - 1);
                            for (uint I = 0u; I <= loopTo; I++)
                                RX64M_RX_Buf[(int)I] = vfCOMHandle.afByteSerialBuffer[Convert.ToInt32(I)];

                            // Cambiar estado
                            nextStatus = 3;
                            // Moving to step 3 calls StartTimer before the timeout check just
                            // below runs on this same call.
                            RX64M_command_change_status(ref nextStatus);
                        }

                        // Se superó el timeout
                        waitTime = 2000;
                        // Reached whether or not a reply arrived. With no reply, the command fails
                        // with 128 once WaitTimer returns true for 2000 ms.
                        if (WaitTimer(ref waitTime))
                        {
                            vfFSMErrorHandle = "RX64M Synchronization Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;
                    // Step 3 resets RX64M_Sts to 0 first, so the next call starts a new
                    // synchronization whatever the outcome. The reply is then judged by byte 3:
                    // 0x00 is success, 0x80 is a negative reply with its code in byte 4, and
                    // anything else is a data error.
                    case 3:
                        // Tarea realizada. Resetear parámetros de tarea
                        nextStatus = 0;
                        RX64M_command_change_status(ref nextStatus);

                        // Operación exitosa?
                        if (RX64M_RX_Buf[3] == 0x00) // SYN "RX631 --> S/W"
                        {
                            // The progress text and the Verbose flag are set only on this success
                            // path.
                            vfFSMProgressHandle.ProgressStr = "Synchronization         --> OK";
                            vfFSMProgressHandle.Verbose = true;
                            function_return_value = 1;
                            return function_return_value;
                        }
                        // Error?
                        else if (RX64M_RX_Buf[3] == 0x80) // ERR "RX631 --> S/W"
                        {
                            // Determinar tipo de error
                            switch (RX64M_RX_Buf[4])
                            {
                                // Byte 4 of a 0x80 reply selects the message. Codes without their
                                // own case fall to the generic serial data error.
                                case 0xC1:
                                    {
                                        vfFSMErrorHandle = "RX64M Synchronization Command\r\nPacket Error";
                                        break;
                                    }

                                case 0xC2:
                                    {
                                        vfFSMErrorHandle = "RX64M Synchronization Command\r\nChecksum Error";
                                        break;
                                    }

                                case 0xC3:
                                    {
                                        vfFSMErrorHandle = "RX64M Synchronization Command\r\nFlow Error";
                                        break;
                                    }

                                case 0xDC:
                                    {
                                        vfFSMErrorHandle = "RX64M Synchronization Command\r\nSerial Programmer Connection Prohibition Error";
                                        break;
                                    }

                                default:
                                    {
                                        vfFSMErrorHandle = "RX64M Synchronization Command\r\nSerial Data Error";
                                        break;
                                    }
                            }
                        }

                        // Error en los datos recibidos
                        else
                        {
                            vfFSMErrorHandle = "RX64M Synchronization Command\r\nSerial Data Error";
                        }

                        // Every reply other than success ends here with 128, after its message has
                        // been chosen above.
                        function_return_value = 128;

                        return function_return_value;
                    // Any RX64M_Sts value this method has no step for, such as the 4..7 used by
                    // the other commands, resets the state to 0 and fails the call with 128.
                    default:
                        {
                            // Resetear parámetros de la tarea
                            nextStatus = 0;

                            // Update task status
                            RX64M_command_change_status(ref nextStatus);
                            vfFSMErrorHandle = "RX64M Synchronizationn Command\r\nProgramming send command - Software error";

                            function_return_value = 128;

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Records the exception through the Visual Basic runtime's ProjectData and clears
                // it again once the message has been built and passed to Module1.MsgErr.
                ProjectData.SetProjectError(ex);
                // The message combines the source, stack trace and text of the exception.
                // RX64M_Sts is left as it was, so the next call retries the same step.
                vfStrErrorString = "Class name: FSMBoot" + "\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }

            // Returns 0 for a step that only advanced or is still waiting, or 128 from the default
            // step or the catch block.
            return function_return_value;
        }

        /// <summary>
        /// Acquires the target's ID authentication mode in seven steps. It sends the query, reads a
        /// reply, writes that reply straight back, reads a second reply of at least seven bytes,
        /// and stores from its byte 4 whether authentication is enabled.
        /// </summary>
        private ushort RX64M_ID_Authentication_Mode_Acquisition_Cmd()
        {
            ushort function_return_value = default;
            byte nextStatus;
            int waitTime;

            try
            {
                // Steps: 0 send query, 1 wait, 2 read, 3 check and echo, 4 wait, 5 read, 6 judge
                // the mode. Only step 6 can return 1.
                switch (RX64M_Sts)
                {
                    // The check byte 0xD3 makes the frame sum to zero: 0x00 + 0x01 + 0x2C = 0x2D,
                    // and 0x2D + 0xD3 = 0x100.
                    case 0:
                        // Frame de envio
                        RX64M_TX_Buf = new byte[6];
                        RX64M_TX_Buf[0] = 0x01; //SOH_RX_Master
                        RX64M_TX_Buf[1] = 0x00;
                        RX64M_TX_Buf[2] = 0x01;
                        RX64M_TX_Buf[3] = 0x2C; //ID Authentication Mode
                        RX64M_TX_Buf[4] = 0xD3; // chk
                        RX64M_TX_Buf[5] = 0x03; //EOT
                        vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                        // Actualizo parámetros de la tarea
                        nextStatus = 1;
                        RX64M_command_change_status(ref nextStatus);
                        break;

                    // Same 100 ms poll as the synchronization command; nothing is read until
                    // WaitTimer returns true.
                    case 1:
                        // Esperar 100 ms para la respuesta RX631
                        waitTime = 100;
                        if (WaitTimer(ref waitTime))
                        {
                            nextStatus = 2;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else
                        {
                            // Continuar esperando la respuesta
                        }
                        break;

                    // Reads like synchronization step 2, but also keeps the reply available in
                    // RX64M_TX_Buf so step 3 can send it back.
                    case 2:
                        // Evaluar si llego respuesta del RX631

                        int SerialRxByteCount;
                        SerialRxByteCount = vfCOMHandle.fSerialRead();

                        // Error en puerto serie
                        if (SerialRxByteCount < 0)
                        {
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial - General error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // Slave contestó
                        if (SerialRxByteCount >= 6)
                        {
                            // Slave respuesta
                            RX64M_RX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            // This array is replaced a few lines below, where RX64M_TX_Buf is set
                            // to refer to the receive buffer itself.
                            RX64M_TX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            var loopTo = Convert.ToUInt32(SerialRxByteCount - 1);
                            for (uint I = 0u; I <= loopTo; I++)
                                RX64M_RX_Buf[(int)I] = vfCOMHandle.afByteSerialBuffer[Convert.ToInt32(I)];

                            // Both fields now refer to the same array. The bytes written in step 3
                            // are therefore exactly the bytes just received, and a change through
                            // either field shows in the other until one of them is reassigned.
                            RX64M_TX_Buf = RX64M_RX_Buf;

                            // Actualizo parámetros de la tarea
                            nextStatus = 3;
                            RX64M_command_change_status(ref nextStatus);
                        }

                        // Se superó el timeout?
                        waitTime = 2000;
                        // As in synchronization, this check also runs on the call that has just
                        // moved to step 3.
                        if (WaitTimer(ref waitTime))
                        {
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;

                    // A 0x2C reply is written back unchanged and the command moves to step 4. A
                    // 0xAC reply, or any other byte 3, returns 128 and leaves RX64M_Sts at 3.
                    case 3:
                        // Validación del comando ID
                        if (RX64M_RX_Buf[3] == 0x2C)
                        {
                            // Respondo con el mensaje de verificación
                            vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                            // Actualizo parámetros de la tarea
                            nextStatus = 4;
                            RX64M_command_change_status(ref nextStatus);

                            // Error?
                        }
                        else if (RX64M_RX_Buf[3] == 0xAC)
                        {
                            // Ya tengo el tipo de error?
                            switch (RX64M_RX_Buf[4])
                            {
                                // This step recognizes only the packet, checksum and flow error
                                // codes in byte 4 and maps every other code to a serial data
                                // error.
                                case 0xC1:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nPacket Error";
                                        break;
                                    }

                                case 0xC2:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nChecksum Error";
                                        break;
                                    }

                                case 0xC3:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nFlow Error";
                                        break;
                                    }

                                default:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial Data Error";
                                        break;
                                    }
                            }

                            function_return_value = 128;
                            return function_return_value;
                        }
                        else
                        {
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial Data Error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // Reached only from the 0x2C branch, after the echo was written and the
                        // state moved to 4.
                        break;

                    // Second 100 ms wait. It starts with the state change that followed the echo
                    // write.
                    case 4:
                        // Esperar 100 ms para la respuesta
                        waitTime = 100;
                        if (WaitTimer(ref waitTime))
                        {
                            nextStatus = 5;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else
                        {
                            // Continuar esperar respuesta
                        }
                        break;

                    // Same read as step 2, except that the copy waits for at least seven bytes;
                    // step 6 then reads bytes 3 and 4 from this reply.
                    case 5:
                        // Evaluar si llego respuesta del MCU
                        SerialRxByteCount = vfCOMHandle.fSerialRead();

                        // Error en puerto serie
                        if (SerialRxByteCount < 0)
                        {
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial - General error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // MCU contestó
                        if (SerialRxByteCount >= 7)
                        {
                            // A fresh array replaces RX64M_RX_Buf here, which also ends its
                            // sharing with RX64M_TX_Buf from step 2.
                            RX64M_RX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            var loopTo1 = Convert.ToUInt32(SerialRxByteCount - 1);
                            for (uint I = 0u; I <= loopTo1; I++)
                                RX64M_RX_Buf[(int)I] = vfCOMHandle.afByteSerialBuffer[Convert.ToInt32(I)];

                            // Actualizo parámetros de la tarea
                            nextStatus = 6;
                            RX64M_command_change_status(ref nextStatus);
                        }

                        // Timeout
                        waitTime = 2000;
                        if (WaitTimer(ref waitTime))
                        {
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;

                    // RX64M_Sts is reset to 0 before the reply is judged, so success and failure
                    // both leave the command ready to start over.
                    case 6:
                        // Terminé la tarea. Reseteo parámetros de tarea
                        nextStatus = 0;
                        RX64M_command_change_status(ref nextStatus);

                        // Operación hecha?
                        if (RX64M_RX_Buf[3] == 0x2C)
                        {
                            vfFSMProgressHandle.ProgressStr = "ID Auth. Mode Acquis.   --> OK";
                            vfFSMProgressHandle.Verbose = true;

                            // Byte 4 of a 0x2C reply is the mode: 0x00 sets
                            // RX64M_ID_Authentication_Enabled to true, and 0xFF sets it to false.
                            // Any other value returns 128, and by then the OK progress text above
                            // has already been set.
                            if (RX64M_RX_Buf[4] == 0x00)
                            {
                                RX64M_ID_Authentication_Enabled = true;
                            }
                            else if (RX64M_RX_Buf[4] == 0xFF)
                            {
                                RX64M_ID_Authentication_Enabled = false;
                            }
                            else
                            {
                                vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nError in data packet structure (MOD)";
                                function_return_value = 128;
                                return function_return_value;
                            }

                            function_return_value = 1;
                            return function_return_value;

                            // Error?
                        }
                        else if (RX64M_RX_Buf[3] == 0xAC)
                        {
                            // Ya tengo el tipo de error?
                            switch (RX64M_RX_Buf[4])
                            {
                                // This switch has no case for 0xC3, so a flow error code in this
                                // reply gives the generic serial data error.
                                case 0xC1:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nPacket Error";
                                        break;
                                    }

                                case 0xC2:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nChecksum Error";
                                        break;
                                    }

                                default:
                                    {
                                        vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial Data Error";
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nSerial Data Error";
                        }

                        function_return_value = 128;
                        return function_return_value;
                    // Values of 7 and above have no step in this command; they reset RX64M_Sts to
                    // 0 and fail with 128.
                    default:
                        {
                            // Reseteo parámetros de la tarea
                            nextStatus = 0;

                            // Actualizar estado de la tarea
                            RX64M_command_change_status(ref nextStatus);
                            vfFSMErrorHandle = "RX64M ID Authentication Mode Acquisition Command\r\nProgramming send command - Software error";

                            function_return_value = 128;

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Same exception handling as the synchronization command: 128 is returned and
                // RX64M_Sts keeps its value.
                ProjectData.SetProjectError(ex);
                vfStrErrorString = "Class name: FSMBoot" + "\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }

            return function_return_value;
        }

        /// <summary>
        /// Sends one programming data frame per call. The data comes from the firmware image at the
        /// offset by which vfProgramAddress lies past vfStartAddress, and vfProgramAddress then
        /// moves forward by the block size. Returns 1 after a block is written, 16 when the offset
        /// has reached vfFirmwareSize and nothing is left, and 128 for an address below the start
        /// or an exception.
        /// </summary>
        private byte Rx64M_Programming_Boot()
        {
            // Running checksum sum, restarted at 0 on every call.
            uint ui_val_acum = default;
            byte function_return_value;

            try
            {
                // The offset computed below is vfProgramAddress minus vfStartAddress, so an
                // address before the start is rejected first.
                if (vfProgramAddress < vfStartAddress)
                {
                    vfFSMErrorHandle = "User boot area programming - Programming error";
                    function_return_value = 128;
                    return function_return_value;
                }

                // Offset of the next block in the firmware image; for example, start 0x1000 and
                // program address 0x1200 give 0x200.
                vfMemoryProgrammed = vfProgramAddress - vfStartAddress;

                // 256 bytes de Programación
                uint erase_area_size = 256u;

                // Example: with vfFirmwareSize 0x300 and offset 0x200, a block is sent. On the
                // next call the offset is 0x300, which is not below the size, and 16 is returned.
                if (vfMemoryProgrammed < vfFirmwareSize)
                {
                    // The frame is 256 + 6 = 262 bytes: header at 0..3, data at 4..259, checksum
                    // at 260 and the final byte at 261.
                    RX64M_TX_Buf = new byte[(int)(erase_area_size + 6u - 1u) + 1];
                    RX64M_TX_Buf[0] = 0x81; //S / W(SOH) --> Programmer
                    // Bytes 1 and 2 hold 257 most significant byte first (0x01, 0x01): the command
                    // byte plus 256 data bytes.
                    RX64M_TX_Buf[1] = (byte)((erase_area_size + 1u) >> 8); // Receive request word length
                    RX64M_TX_Buf[2] = (byte)((erase_area_size + 1u) & 0xFFu); // Receive request word length
                    RX64M_TX_Buf[3] = 0x13; // Command(Programming) to Programmer
                    // The checked conversions here throw OverflowException if a value does not
                    // fit, which the catch block turns into 128.
                    int dataAdress = checked((int)vfMemoryProgrammed);
                    // Evaluates to 255, so the loop copies block indices 0..255 into frame bytes
                    // 4..259.
                    int boundNumber = checked((byte)(unchecked((long)erase_area_size) - 1L));
                    int i = 0;

                    while (i <= boundNumber)
                    {
                        // Reads vfMOTHandle.vfFirmwareData at dataAdress + i, so the whole
                        // 256-byte range from the offset must lie inside that array; otherwise the
                        // exception goes to the catch block.
                        RX64M_TX_Buf[checked(i + 4)] = vfMOTHandle.vfFirmwareData[checked(dataAdress + i)];
                        i = checked(i + 1);
                    }

                    // The sum runs over indices 1..260. Index 260 is still zero from the
                    // allocation at this point, so the result is the sum of the length, command
                    // and data bytes.
                    int max_buf_cccalc = checked((int)(4u + erase_area_size));
                    i = 1;

                    while (i <= max_buf_cccalc)
                    {
                        // CC cálculo
                        ui_val_acum = checked(ui_val_acum + RX64M_TX_Buf[i]);
                        i = checked(i + 1);
                    }

                    // This is the two's complement of the low byte, so the summed bytes plus the
                    // checksum end in 0x00. For example, a sum of 0x1A3 gives 0x5D, and 0xA3 +
                    // 0x5D = 0x100.
                    byte ValCC = unchecked((byte)(-(long)ui_val_acum & 255));
                    int chkPos = checked((int)(4u + (uint)erase_area_size));
                    RX64M_TX_Buf[chkPos] = ValCC; // checksum

                    // The last byte is 0x17 while offset + 256 is still below the size, and 3 on
                    // the block that reaches the end. With size 0x300, offset 0x100 gets 0x17 and
                    // offset 0x200 gets 3.
                    if (checked(vfMemoryProgrammed + erase_area_size) < vfFirmwareSize)
                    {
                        RX64M_TX_Buf[checked(chkPos + 1)] = 0x17; // EOT
                    }
                    else
                    {
                        RX64M_TX_Buf[checked(chkPos + 1)] = 3; // EOT
                    }

                    // Only the write happens here; the reply to this frame is read by steps 5 and
                    // 6 of RX64M_Programming_Cmd.
                    vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                    // Moving the address here makes the next call compute the offset of the
                    // following block.
                    vfProgramAddress = checked(vfProgramAddress + erase_area_size);
                }
                else
                {
                    // Returns 16 rather than 1 or 128, so the caller can tell that no block was
                    // sent because none was left.
                    function_return_value = 16;
                    return function_return_value;
                }

                // Each block adds 100, and the value is held at 9500. For example, 9450 becomes
                // 9550 and is cut back to 9500.
                vfFSMProgressHandle.ProgressBar = checked(vfFSMProgressHandle.ProgressBar + 100);
                if (vfFSMProgressHandle.ProgressBar > 9500)
                {
                    vfFSMProgressHandle.ProgressBar = 9500;
                }

                function_return_value = 1;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                vfStrErrorString = "Class name: FSMBoot" + "\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }

            return function_return_value;
        }

        /// <summary>
        /// Stores the new step in the shared RX64M_Sts and calls StartTimer on every transition of
        /// every command here. The ref parameter is only read. An exception is reported but not
        /// passed on, so the calling step carries on as if the change had happened.
        /// </summary>
        private void RX64M_command_change_status(ref byte status)
        {
            try
            {
                RX64M_Sts = status;

                StartTimer();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                vfStrErrorString = "Class name: FSMBoot" + "\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Runs the programming command. It sends the address range and checks the acknowledgement,
        /// then loops through steps 4 to 7. Each pass sends one 256-byte block through
        /// Rx64M_Programming_Boot and checks a 0x13 reply, until that method returns 16 for the end
        /// of the image.
        /// </summary>
        private ushort RX64M_Programming_Cmd()
        {
            uint ui_val_acum = default;
            ushort function_return_value = default;
            byte nextStatus;
            int waitTime;

            try
            {
                // Last address of the image, inclusive; for example, start 0x00100000 and size
                // 0x1000 give 0x00100FFF. This is computed on every call before the switch, and
                // the checked cast throws if the result falls outside uint, as when both values
                // are 0.
                uint endAddress = checked((uint)(unchecked((long)vfStartAddress) + unchecked((long)vfFirmwareSize) - 1L));

                // Eight steps: 0 to 3 send and acknowledge the address range, and 4 to 7 loop over
                // the data blocks.
                switch (RX64M_Sts)
                {
                    // The length 0x0009 covers the command byte plus two 4-byte addresses, each
                    // written most significant byte first. For example, start 0x00100000 becomes
                    // 0x00, 0x10, 0x00, 0x00.
                    case 0:
                        // Armar la trama y calcular checksum
                        RX64M_TX_Buf = new byte[14];
                        RX64M_TX_Buf[0] = 0x01; //S/W(SOH) --> RX631
                        RX64M_TX_Buf[1] = 0x00;
                        RX64M_TX_Buf[2] = 0x09;
                        RX64M_TX_Buf[3] = 0x13; // Command(Programming) to RX631
                        RX64M_TX_Buf[4] = (byte)((vfStartAddress & 0xFF000000u) >> 24);
                        RX64M_TX_Buf[5] = (byte)((vfStartAddress & 0xFF0000u) >> 16);
                        RX64M_TX_Buf[6] = (byte)((vfStartAddress & 0xFF00u) >> 8);
                        RX64M_TX_Buf[7] = (byte)(vfStartAddress & 0xFFu);
                        RX64M_TX_Buf[8] = (byte)((endAddress & 0xFF000000u) >> 24);
                        RX64M_TX_Buf[9] = (byte)((endAddress & 0xFF0000u) >> 16);
                        RX64M_TX_Buf[10] = (byte)((endAddress & 0xFF00u) >> 8);
                        RX64M_TX_Buf[11] = (byte)(endAddress & 0xFFu);
                        var loopTo = 11u;
                        // Sums bytes 1..11, from the length through the end address; byte 12 then
                        // brings that sum to a low byte of 0x00.
                        for (uint i = 1u; i <= loopTo; i++)
                            // Cálculo del checksum
                            ui_val_acum = checked(ui_val_acum + RX64M_TX_Buf[(int)i]);

                        byte ValCC = unchecked((byte)(-(long)ui_val_acum & 255));
                        RX64M_TX_Buf[12] = ValCC; // checksum
                        RX64M_TX_Buf[13] = 0x03; // EOT
                        vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                        // Actualizo parámetros de la tarea
                        nextStatus = 1;
                        RX64M_command_change_status(ref nextStatus);
                        break;

                    // The wait here is 50 ms, shorter than the 100 ms of the other commands' first
                    // wait.
                    case 1:
                        // Esperar 50 ms
                        waitTime = 50;
                        if (WaitTimer(ref waitTime))
                        {
                            nextStatus = 2;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else
                        {
                            // Continuar esperando la respuesta
                        }
                        break;
                    case 2:
                        // Evaluar si llego respuesta del RX631

                        int SerialRxByteCount;
                        SerialRxByteCount = vfCOMHandle.fSerialRead();

                        // Error en puerto serie
                        if (SerialRxByteCount < 0)
                        {
                            vfFSMErrorHandle = "RX64M Programming Command\r\nSerial - General error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // Respusta positiva
                        if (SerialRxByteCount >= 6)
                        {
                            RX64M_RX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            RX64M_TX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            var loopTo1 = Convert.ToUInt32(SerialRxByteCount - 1);
                            for (uint i = 0u; i <= loopTo1; i++)
                                RX64M_RX_Buf[(int)i] = vfCOMHandle.afByteSerialBuffer[Convert.ToInt32(i)];

                            // Actualizo parámetros de la tar
                            nextStatus = 3;
                            RX64M_command_change_status(ref nextStatus);
                        }

                        // Time out?
                        waitTime = 2000;
                        // As in the other commands, this check also runs on the call that has just
                        // moved to step 3.
                        if (WaitTimer(ref waitTime))
                        {
                            vfFSMErrorHandle = "RX64M Programming Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;

                    // Only a 0x13 reply to the address frame moves on to the data blocks. A 0x93
                    // reply carries its error code in byte 4, and here that includes address and
                    // protection errors.
                    case 3:
                        // Validación del comando ID
                        if (RX64M_RX_Buf[3] == 0x13)
                        {
                            // Actualizo parámetros de la tarea
                            nextStatus = 4;
                            RX64M_command_change_status(ref nextStatus);

                            // Error
                        }
                        else if (RX64M_RX_Buf[3] == 0x93)
                        {
                            // Determino el tipo de error
                            switch (RX64M_RX_Buf[4])
                            {
                                case 0xC1:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nPacket Error";
                                        break;
                                    }

                                case 0xC2:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nChecksum Error";
                                        break;
                                    }

                                case 0xC3:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nFlow Error";
                                        break;
                                    }

                                case 0xD0:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nAddress Error";
                                        break;
                                    }

                                case 0xDA:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nProtection Error";
                                        break;
                                    }

                                default:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nSerial Data Error";
                                        break;
                                    }
                            }

                            function_return_value = 128;
                            return function_return_value;

                            // Error en el dato
                        }
                        else
                        {
                            vfFSMErrorHandle = "RX64M Programming Command\r\nSerial Data Error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // Reached only from the 0x13 branch, after the state has moved to 4.
                        break;

                    // Each visit sends the next block. A result of 1 moves on to wait for that
                    // block's reply, 16 means no data is left and the command succeeds, and any
                    // other result fails.
                    case 4:
                        // ProgramFirmWare, tarea realizada. Update task status
                        byte bootResult = Rx64M_Programming_Boot();
                        if (bootResult == 1)
                        {
                            nextStatus = 5;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else if (bootResult == 16)
                        {
                            vfFSMProgressHandle.ProgressStr = "Programming             --> OK";
                            vfFSMProgressHandle.Verbose = true;
                            function_return_value = 1;
                            return function_return_value;
                        }
                        else
                        {
                            // 128 comes either from an address below the start, which sets
                            // vfFSMErrorHandle, or from an exception, which is reported through
                            // vfStrErrorString instead.
                            function_return_value = 128;
                            return function_return_value;
                        }
                        break;

                    // Waits 50 ms after each block before its reply is read.
                    case 5:
                        // Esperar 50 ms la respuesta
                        waitTime = 50;
                        if (WaitTimer(ref waitTime))
                        {
                            nextStatus = 6;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else
                        {
                            // Continuar esperando la respuesta
                        }
                        break;

                    // Same read and 2000 ms timeout as step 2, applied to the reply for a single
                    // data block.
                    case 6:
                        // Evaluar si llego respuesta RX631
                        SerialRxByteCount = vfCOMHandle.fSerialRead();

                        // Error en puerto serie
                        if (SerialRxByteCount < 0)
                        {
                            vfFSMErrorHandle = "RX64M Programming Command\r\nSerial - General error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // Respuesta RX631
                        if (SerialRxByteCount >= 6)
                        {
                            RX64M_RX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            RX64M_TX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            var loopTo2 = Convert.ToUInt32(SerialRxByteCount - 1);
                            for (uint i = 0u; i <= loopTo2; i++)
                                RX64M_RX_Buf[(int)i] = vfCOMHandle.afByteSerialBuffer[Convert.ToInt32(i)];

                            // Actualizo parámetros de la tar
                            nextStatus = 7;
                            RX64M_command_change_status(ref nextStatus);
                        }

                        // Time out?
                        waitTime = 2000;
                        if (WaitTimer(ref waitTime))
                        {
                            vfFSMErrorHandle = "RX64M Programming Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;


                    // A 0x13 reply to a block sends the state back to step 4, so the loop runs 4,
                    // 5, 6, 7, 4 until Rx64M_Programming_Boot returns 16. With vfProgramAddress
                    // starting at vfStartAddress, a 0x300-byte image sends three blocks, and the
                    // fourth visit to step 4 ends the command.
                    case 7:
                        // Validación del comando ID
                        if (RX64M_RX_Buf[3] == 0x13)
                        {
                            nextStatus = 4;
                            RX64M_command_change_status(ref nextStatus);

                            // Error
                        }
                        else if (RX64M_RX_Buf[3] == 0x93)
                        {
                            // Determino error recibido

                            switch (RX64M_RX_Buf[4])
                            {
                                case 0xC1:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nPacket Error";
                                        break;
                                    }

                                case 0xC2:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nChecksum Error";
                                        break;
                                    }

                                case 0xC3:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nFlow Error";
                                        break;
                                    }

                                // Block replies add a program error code, 0xE2, in place of the
                                // address and protection codes checked in step 3.
                                case 0xE2:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nProgram Error";
                                        break;
                                    }

                                default:
                                    {
                                        vfFSMErrorHandle = "RX64M Programming Command\r\nSerial Data Error";
                                        break;
                                    }
                            }

                            function_return_value = 128;
                            return function_return_value;

                            // Error en el dato
                        }
                        else
                        {
                            vfFSMErrorHandle = "RX64M Programming Command\r\nSerial Data Error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;

                    // Any RX64M_Sts above 7 resets the state to 0 and fails with 128.
                    default:
                        {
                            // Reseteo parámetros de la tarea
                            nextStatus = 0;

                            // Actualizar estado de la tarea
                            RX64M_command_change_status(ref nextStatus);
                            vfFSMErrorHandle = "RX64M Programming Command\r\nProgramming send command - Software error";

                            function_return_value = 128;

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                vfStrErrorString = "Class name: FSMBoot" + "\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }

            return function_return_value;
        }

        /// <summary>
        /// Erases the flash area selected by area_type with a seven-byte command in four steps:
        /// send, wait, read and judge. The reply timeout is 10000 ms, in place of the 2000 ms used
        /// by the other commands.
        /// </summary>
        private ushort RX64M_Area_Erase_Cmd(byte area_type)
        {
            uint ui_val_acum = default;
            ushort function_return_value = default;
            byte nextStatus;
            int waitTime;

            try
            {
                switch (RX64M_Sts)
                {
                    // area_type is copied into byte 4 without a check. For example, 0x10 makes
                    // bytes 1..4 sum to 0x00 + 0x02 + 0x50 + 0x10 = 0x62, which gives a checksum
                    // of 0x9E.
                    case 0:
                        // Enviar comando para la aplicación
                        RX64M_TX_Buf = new byte[7];
                        RX64M_TX_Buf[0] = 0x01; //S/W(SOH) --> MCU
                        RX64M_TX_Buf[1] = 0x00;
                        RX64M_TX_Buf[2] = 0x02;
                        RX64M_TX_Buf[3] = 0x50; // Command(Area Erase) to MCU
                        RX64M_TX_Buf[4] = area_type; // Area Type : [0x00: User Area, 0x10: User Boot Area, 0x20: Data Area]
                        var loopTo = Convert.ToUInt32(4);
                        for (uint I = 1u; I <= loopTo; I++)
                            // Calculo el checksum
                            ui_val_acum = checked(ui_val_acum + RX64M_TX_Buf[(int)I]);

                        byte ValCC = unchecked((byte)(-(long)ui_val_acum & 255));
                        RX64M_TX_Buf[5] = ValCC; // checksum
                        RX64M_TX_Buf[6] = 0x03; // EOT

                        vfCOMHandle.sSerialWrite(ref RX64M_TX_Buf);

                        // Actualizo parámetros de la tarea
                        nextStatus = 1;
                        RX64M_command_change_status(ref nextStatus);
                        break;

                    // Waits 100 ms before the first read, as in synchronization.
                    case 1:
                        // Esperar 100 ms
                        waitTime = 100;
                        if (WaitTimer(ref waitTime))
                        {
                            nextStatus = 2;
                            RX64M_command_change_status(ref nextStatus);
                        }
                        else
                        {
                            // Continuar esperando la respuesta
                        }
                        break;

                    // Same poll as the other commands: a negative count fails, and six or more
                    // bytes are copied and move the state to 3.
                    case 2:
                        // Evaluar si llego respuesta del MCU
                        int SerialRxByteCount = vfCOMHandle.fSerialRead();

                        // Error en puerto serie
                        if (SerialRxByteCount < 0)
                        {
                            vfFSMErrorHandle = "RX64M Area Erase Command\r\nSerial - General error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        // MCU respondio
                        if (SerialRxByteCount >= 6)
                        {
                            RX64M_RX_Buf = new byte[(SerialRxByteCount - 1)+1];
                            var loopTo1 = Convert.ToUInt32(SerialRxByteCount - 1);
                            for (uint I = 0u; I <= loopTo1; I++)
                                RX64M_RX_Buf[(int)I] = vfCOMHandle.afByteSerialBuffer[Convert.ToInt32(I)];

                            // Actualizo parámetros de la tarea
                            nextStatus = 3;
                            RX64M_command_change_status(ref nextStatus);
                        }

                        // Superó el timeout?
                        waitTime = 10000;
                        // 10000 ms here, five times the timeout the other commands allow for a
                        // reply.
                        if (WaitTimer(ref waitTime))
                        {
                            vfFSMErrorHandle = "RX64M Area Erase Command\r\nSerial - Timeout error";
                            function_return_value = 128;
                            return function_return_value;
                        }

                        break;

                    // RX64M_Sts is reset to 0 first, then byte 3 is checked: 0x50 is success, 0xD0
                    // is a negative reply with its code in byte 4, and anything else is a data
                    // error.
                    case 3:
                        // Tarea realizada. Así que reseteo los parámetros de la tarea
                        nextStatus = 0;
                        RX64M_command_change_status(ref nextStatus);

                        // Operación Exitosa?
                        if (RX64M_RX_Buf[3] == 0x50)
                        {
                            // The progress text names the area for the three values listed in step
                            // 0. Any other area_type the target accepted is still reported as OK,
                            // with an unknown-area label.
                            if (area_type == 0u)
                            {
                                vfFSMProgressHandle.ProgressStr = "User Area ERASE         --> OK";
                            }
                            else if (area_type == 0x10u)
                            {
                                vfFSMProgressHandle.ProgressStr = "User Boot Area ERASE    --> OK";
                            }
                            else if (area_type == 0x20u)
                            {
                                vfFSMProgressHandle.ProgressStr = "Data Area ERASE         --> OK";
                            }
                            else
                            {
                                vfFSMProgressHandle.ProgressStr = "Unknown Area ERASE      --> OK";
                            }

                            vfFSMProgressHandle.Verbose = true;
                            function_return_value = 1;
                            return function_return_value;

                            // Error?
                        }
                        else if (RX64M_RX_Buf[3] == 0xD0)
                        {
                            // Determino los errores
                            switch (RX64M_RX_Buf[4])
                            {
                                // Erase errors add area, protection and erase codes to the packet,
                                // checksum and flow codes shared with the other commands.
                                case 0xC1:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nPacket Error";
                                        break;
                                    }

                                case 0xC2:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nChecksum Error";
                                        break;
                                    }

                                case 0xC3:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nFlow Error";
                                        break;
                                    }

                                case 0xD5:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nArea Error";
                                        break;
                                    }

                                case 0xDA:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nProtection Error";
                                        break;
                                    }

                                case 0xE1:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nErase Error";
                                        break;
                                    }

                                default:
                                    {
                                        vfFSMErrorHandle = "RX64M Area Erase Command\r\nSerial Data Error";
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            vfFSMErrorHandle = "RX64M Area Erase Command\r\nSerial Data Error";
                        }

                        // Negative and unrecognized replies both end here with 128, with RX64M_Sts
                        // already back at 0.
                        function_return_value = 128;
                        return function_return_value;
                    // RX64M_Sts values above 3 have no step in this command; they reset the state
                    // and fail with 128.
                    default:
                        {
                            // Reseteo parámetros de la tarea
                            nextStatus = 0;

                            // Update task status
                            RX64M_command_change_status(ref nextStatus);
                            vfFSMErrorHandle = "RX64M Area Erase Command\r\nProgramming send command - Software error";

                            function_return_value = 128;

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Same exception handling as the other commands: the error is shown, 128 is
                // returned and RX64M_Sts keeps its value.
                ProjectData.SetProjectError(ex);
                vfStrErrorString = "Class name: FSMBoot" + "\r\n\r\nError source: " + ex.Source + "\r\n" + "\r\nError StackTrace: " + ex.StackTrace + "\r\n" + "\r\nError Message: " + ex.Message;
                Module1.MsgErr(vfStrErrorString);
                function_return_value = 128;
                ProjectData.ClearProjectError();
            }

            // Returns 0 while the erase is still in progress, or 128 from the default step or the
            // catch block.
            return function_return_value;
        }
    }
}
