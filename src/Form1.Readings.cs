/*
 * Drives the per-device controls and the polling loop for up to ten networked devices, indexed 0
 * to 9 across shared arrays such as Type, devLink, devBusy and the last readings devPwmi, devRpmi
 * and devPami. Button handlers either record a four-char command into cmdList while memMode is on,
 * or send it at once through device_Set, device_Inc, device_Dec and device_Stp. Each timer1_Tick
 * serves one slot, timeTick. If that device is linked, idle and active, the tick sends a 4-byte
 * request and starts a worker thread running DataInputN, which receives the 6-byte reply and hands
 * it through Invoke to DisplayTextN on the UI thread; DisplayTextN updates the labels and clears
 * devBusy. The same tick flushes pending commands for every other device and advances timeTick, so
 * each device is polled once every ten ticks.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Threading;


namespace WS10MS03A
{
    public partial class Form1 : Form
    {
        // event for device 8 : Inc 
        private void buttInc8_Click(object sender, EventArgs e)
        {
            // In record mode the command is stored instead of sent; once 256 entries are held the
            // click is dropped.
            if (memMode && topPtr < 256)
            {
                // Column 0 holds the device number as the digit character '8', not the numeric
                // value 8.
                cmdList[topPtr, 0] = '8';
                // Column 1 holds the command letter: 'I' for Inc, 'D' for Dec, 'S' for Set.
                cmdList[topPtr, 1] = 'I';
                // Columns 2 and 3 take the two spinner values cast straight to char, so a spinner
                // value of 25 is stored as char 25; nothing here checks the range.
                cmdList[topPtr, 2] = (char)numInc8.Value;
                cmdList[topPtr, 3] = (char)numIat8.Value;
                // topPtr is both the next free row and the count of recorded commands: after the
                // first record it is 1 and only row 0 is filled.
                topPtr++;

                // The label shows how many commands are recorded, which is also the index of the
                // next row.
                cmdMem.Text = Convert.ToString(topPtr);
                // Returning here keeps a recorded click from also driving the device live.
                return;                
            }

            // Without this second test a click with a full list would fall through and send the
            // command live even though memMode is on.
            if (memMode)
                return;

            // Live path: Convert.ToByte throws OverflowException for a spinner value above 255 or
            // below 0, so both spinners must stay in byte range.
            device_Inc(8, Convert.ToByte(numInc8.Value), Convert.ToByte(numIat8.Value));
        }

        // event for device 8 : Dec 
        private void buttDec8_Click(object sender, EventArgs e)
        {
            // Same record-or-send pattern as Inc, with 'D' as the command letter and the Dec
            // spinners as values.
            if (memMode && topPtr < 256)
            {
                cmdList[topPtr, 0] = '8';
                cmdList[topPtr, 1] = 'D';
                cmdList[topPtr, 2] = (char)numDec8.Value;
                cmdList[topPtr, 3] = (char)numDat8.Value;
                topPtr++;

                cmdMem.Text = Convert.ToString(topPtr);
                return;
            }

            if (memMode)
                return;

            // The decrement is sent first; the duty test below then decides whether the readings
            // are cleared.
            device_Dec(8, Convert.ToByte(numDec8.Value), Convert.ToByte(numDat8.Value));

            // If devDuty1 has fallen below minDuty, the readings are zeroed so that timer1_Tick
            // stops polling the slot. Types 2 and 3 are left out of this test and keep their
            // readings.
            if (Type[8] != 2 && Type[8] != 3 && devDuty1[8] < minDuty[8])
                clear_Disp8();
        }

        // event for device 8 : Stop 
        private void buttStp8_Click(object sender, EventArgs e)
        {
            // Stop is never recorded; it goes to the device even while memMode is on.
            device_Stp(8);
            // As with device 9, whose link enables reverse only for type 1, the reverse box comes
            // back only for that type after Set had disabled it.
            if (Type[8] == 1)
                devRev8.Enabled = true;
            clear_Disp8();
        }

        // hilo3 : device9
        private void clear_Disp9()
        {
            // Back to the zero captions that device_Link9 shows for the type; zero readings stop
            // the polling.
            if (Type[9] == 2)
            {
                // Type 2 labels the three readings as R, G and B percentages, matching what
                // DisplayText9 writes.
                devPwm9.Text = "R 0%";
                devRpm9.Text = "G 0%";
                devPam9.Text = "B 0%";
            }
            else
            {
                devPwm9.Text = "0%";
                // Type 3 has no speed reading, so its middle label holds "No Use" instead of an
                // RPM value.
                devRpm9.Text = (Type[9] == 3) ? "No Use" : "0 RPM";
                devPam9.Text = "0 mA";
            }
            // With devPwmi at 0 and devDuty1 below minDuty, the slot fails the activity test in
            // timer1_Tick. For type 2, the two other duties must also be below minDuty and the G
            // and B readings zero.
            devPwmi[9] = 0; devRpmi[9] = 0; devPami[9] = 0;
        }

        // event for device 9 : Link 
        private void buttLnk9_Click(object sender, EventArgs e)
        {
            device_Link9();
            
        }

        // device 9 Link
        private void device_Link9()
        {
            // Blanking the name first means a failed link attempt leaves only the "CANT CONCT"
            // text.
            devNam9.Text = "          ";
            // device_Link is called only when the address text contains a dot. Its result becomes
            // Type[9], where 0 means the connection failed and 1 to 4 select the layout below.
            if (devAdr9.Text.Contains("."))
                Type[9] = device_Link(9, devAdr9.Text);

            if (Type[9] != 0)
            {
                // devName is indexed by type, so it needs an entry for every type device_Link can
                // return.
                devNam9.Text = devName[Type[9]];

                // Lime marks the address as linked; device_Unlink9 turns it back to white.
                devAdr9.BackColor = System.Drawing.Color.Lime;

                buttLnk9.Enabled = false;
                buttUnl9.Enabled = true;
                buttSet9.Enabled = true;
                buttInc9.Enabled = true;
                buttDec9.Enabled = true;
                buttStp9.Enabled = true;

                // Types 1, 3 and 4 share the Set, Inc and Dec meaning and differ only in the
                // middle label and the reverse box. Type 2 relabels the three buttons as colour
                // setters.
                switch (Type[9])
                {
                    case 1:
                    case 3:
                    case 4:
                        buttSet9.Text = "Set to";
                        buttInc9.Text = "Inc";
                        buttDec9.Text = "Dec";
                        devPwm9.Text = "0%";
                        devPam9.Text = "0 mA";
                        if (Type[9] == 1)
                        {
                            devRpm9.Text = "0 RPM";
                            // Only type 1 allows choosing reverse, which the Set handler encodes
                            // by adding 128 to the duty.
                            devRev9.Enabled = true;
                        }
                        else if (Type[9] == 3)
                        {
                            devRpm9.Text = "No Use";
                            devRev9.Enabled = false;
                        }
                        else
                        {
                            devRpm9.Text = "0 RPM";
                            devRev9.Enabled = false;
                        }

                        break;

                    case 2:
                        
                        // The handlers still call device_Set, device_Inc and device_Dec and record
                        // 'S', 'I' and 'D', so R, G and B each map onto one of those commands.
                        buttSet9.Text = "Set R";
                        buttInc9.Text = "Set G";
                        buttDec9.Text = "Set B";
                        devPwm9.Text = "R 0%";
                        devRpm9.Text = "G 0%";
                        devPam9.Text = "B 0%";
                        devRev9.Enabled = false;
                        break;
                }
            }
            else devNam9.Text = "CANT CONCT";
        }

        // event for device 9 : Unlink 
        private void buttUnl9_Click(object sender, EventArgs e)
        {
            // The UI reset runs only when device_Unlink reports success; otherwise the linked
            // controls stay as they are.
            if (device_Unlink(9))
            {
                device_Unlink9();
            }
        }

        // device 9 unlink
        private void device_Unlink9()
        {
            devNam9.Text = "          ";
            devAdr9.BackColor = System.Drawing.Color.White;

            buttLnk9.Enabled = true;
            buttUnl9.Enabled = false;

            // In memMode, Set, Inc and Dec stay enabled and the reverse choice is kept, so
            // commands for this device can still be recorded while it is unlinked.
            if (!memMode)
            {
                buttSet9.Enabled = false;
                buttInc9.Enabled = false;
                buttDec9.Enabled = false;
                devRev9.Checked = false;
            }
            // Stop and the reverse box are disabled in both modes because Stop always talks to the
            // device directly.
            buttStp9.Enabled = false;
            devRev9.Enabled = false;

            // The readings are zeroed too, so the unlinked slot shows no stale values.
            clear_Disp9();
        }

        // event for device 9 : Set 
        private void buttSet9_Click(object sender, EventArgs e)
        {
            if (memMode && topPtr < 256)
            {
                cmdList[topPtr, 0] = '9';
                cmdList[topPtr, 1] = 'S';
                // Reverse adds 128 to the duty: 40% reverse is stored as char 168, and
                // DisplayText9 later shows a reading of 168 as "R 40%".
                if (devRev9.Checked)
                    cmdList[topPtr, 2] = (char)(numPwm9.Value + 128);
                else
                    cmdList[topPtr, 2] = (char)numPwm9.Value;
                cmdList[topPtr, 3] = (char)numSat9.Value;
                topPtr++;

                cmdMem.Text = Convert.ToString(topPtr);
                return;
            }

            if (memMode)
                return;

            // Live Set uses the same +128 encoding. Convert.ToByte throws OverflowException once
            // the sum passes 255, so with reverse checked the spinner must stay at 127 or below.
            if (devRev9.Checked)
                device_Set(9, Convert.ToByte(numPwm9.Value + 128), Convert.ToByte(numSat9.Value));
            else
                device_Set(9, Convert.ToByte(numPwm9.Value), Convert.ToByte(numSat9.Value));

            // After a Set has gone out, the direction cannot be switched; Stop re-enables the box
            // for type 1.
            devRev9.Enabled = false;

        }

        // event for device 9 : Inc 
        private void buttInc9_Click(object sender, EventArgs e)
        {
            // For type 2 this button is labelled "Set G", but it still records 'I' and calls
            // device_Inc.
            if (memMode && topPtr < 256)
            {
                cmdList[topPtr, 0] = '9';
                cmdList[topPtr, 1] = 'I';
                cmdList[topPtr, 2] = (char)numInc9.Value;
                cmdList[topPtr, 3] = (char)numIat9.Value;
                topPtr++;

                cmdMem.Text = Convert.ToString(topPtr);
                return;
            }

            if (memMode)
                return;

            device_Inc(9, Convert.ToByte(numInc9.Value), Convert.ToByte(numIat9.Value));
        }

        // event for device 9 : Dec 
        private void buttDec9_Click(object sender, EventArgs e)
        {
            // For type 2 this button is labelled "Set B", but it still records 'D' and calls
            // device_Dec.
            if (memMode && topPtr < 256)
            {
                cmdList[topPtr, 0] = '9';
                cmdList[topPtr, 1] = 'D';
                cmdList[topPtr, 2] = (char)numDec9.Value;
                cmdList[topPtr, 3] = (char)numDat9.Value;
                topPtr++;

                cmdMem.Text = Convert.ToString(topPtr);
                return;
            }

            if (memMode)
                return;

            device_Dec(9, Convert.ToByte(numDec9.Value), Convert.ToByte(numDat9.Value));

            // Same low-duty clearing as device 8: types 1 and 4 lose their readings once devDuty1
            // drops below minDuty.
            if (Type[9] != 2 && Type[9] != 3 && devDuty1[9] < minDuty[9])
                clear_Disp9();
        }

        // event for device 9 : Stop 
        private void buttStp9_Click(object sender, EventArgs e)
        {
            // The readings are zeroed locally right after the stop is sent, without waiting for a
            // reply from the device.
            device_Stp(9);
            if (Type[9] == 1)
                devRev9.Enabled = true;
            clear_Disp9();
        }

        // hilo3 : device 0
        public void DataInput0(int devNum)
        {
            // Runs on a worker thread that timer1_Tick starts after sending the request; each
            // reply is read into a fresh 6-byte buffer.
            byte[] inBuf = new byte[6];

            try
            {
                // Blocking read of up to 6 bytes from this device's socket; the worker waits here
                // until data arrives or the socket raises.
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText0;
                // Invoke runs DisplayText0 on the UI thread and waits for it to finish, because
                // WinForms controls may only be touched from the thread that created them.
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 0
        private void DisplayText0(byte[] Buffer)
        {
            // A type 2 reply carries three colour percentages in bytes 0 to 2, and nothing else is
            // decoded.
            if (Type[0] == 2)       // CD3
            {
                devPwm0.Text = string.Format("R {0}%", Buffer[0]);
                devRpm0.Text = string.Format("G {0}%", Buffer[1]);
                devPam0.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[0] = Buffer[0];     // R
                devRpmi[0] = Buffer[1];     // G
                devPami[0] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[0] = Buffer[0];
                // Bit 7 of byte 0 gives the direction: 35 shows "F 35%", and 163 shows "R 35%"
                // (163 − 128).
                if (devPwmi[0] < 128)
                    devPwm0.Text = string.Format("F {0}%", devPwmi[0]);
                else
                    devPwm0.Text = string.Format("R {0}%", devPwmi[0] - 128);

                // RPM
                if (Type[0] == 1 || Type[0] == 4)
                {
                    // Speed is a big-endian 16-bit value in bytes 1 and 2: 0x05, 0xDC gives 5 ×
                    // 256 + 220 = 1500 RPM. Types other than 1 and 4 leave the RPM label
                    // untouched.
                    devRpmi[0] = (Buffer[1] << 8) + Buffer[2];
                    devRpm0.Text = string.Format("{0} RPM", devRpmi[0]);
                }

                // PAM
                devPami[0] = (Buffer[3] << 8) + Buffer[4];
                // Current is big-endian in bytes 3 and 4: 0x01, 0x2C gives 256 + 44 = 300 mA. Byte
                // 5 is received but not shown.
                devPam0.Text = string.Format("{0} mA", devPami[0]);
            }
            // Clearing devBusy last lets timer1_Tick poll this device on its next turn; until then
            // the slot is skipped.
            devBusy[0] = false;
        }

        // hilo3 : device 1
        public void DataInput1(int devNum)
        {
            // devNum selects the socket while the display target is fixed to DisplayText1, so
            // timer1_Tick passes 1 here.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText1;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 1
        private void DisplayText1(byte[] Buffer)
        {
            // Same byte layout as device 0; a type 2 reply of 10, 20, 30 shows "R 10%", "G 20%"
            // and "B 30%".
            if (Type[1] == 2)       // CD3
            {
                devPwm1.Text = string.Format("R {0}%", Buffer[0]);
                devRpm1.Text = string.Format("G {0}%", Buffer[1]);
                devPam1.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[1] = Buffer[0];     // R
                devRpmi[1] = Buffer[1];     // G
                devPami[1] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[1] = Buffer[0];
                // A byte of 128 shows "R 0%", reverse at zero duty, which timer1_Tick counts as
                // idle.
                if (devPwmi[1] < 128)
                    devPwm1.Text = string.Format("F {0}%", devPwmi[1]);
                else
                    devPwm1.Text = string.Format("R {0}%", devPwmi[1] - 128);

                // RPM
                if (Type[1] == 1 || Type[1] == 4)
                {
                    // Bytes 0x00 and 0xFF give 255 RPM; each unit of the high byte counts 256.
                    devRpmi[1] = (Buffer[1] << 8) + Buffer[2];
                    devRpm1.Text = string.Format("{0} RPM", devRpmi[1]);
                }

                // PAM
                devPami[1] = (Buffer[3] << 8) + Buffer[4];
                devPam1.Text = string.Format("{0} mA", devPami[1]);
            }
            // Clearing devBusy reopens slot 1 for polling.
            devBusy[1] = false;
        }

        // hilo3 : device 2
        public void DataInput2(int devNum)
        {
            // Same receive-then-Invoke path for device 2; the buffer is local, so each thread's
            // reply stays separate.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText2;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 2
        private void DisplayText2(byte[] Buffer)
        {
            if (Type[2] == 2)       // CD3
            {
                devPwm2.Text = string.Format("R {0}%", Buffer[0]);
                devRpm2.Text = string.Format("G {0}%", Buffer[1]);
                devPam2.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[2] = Buffer[0];     // R
                devRpmi[2] = Buffer[1];     // G
                devPami[2] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[2] = Buffer[0];
                // A byte of 100 shows "F 100%", and 228 shows "R 100%".
                if (devPwmi[2] < 128)
                    devPwm2.Text = string.Format("F {0}%", devPwmi[2]);
                else
                    devPwm2.Text = string.Format("R {0}%", devPwmi[2] - 128);

                // RPM
                if (Type[2] == 1 || Type[2] == 4)
                {
                    // A type 3 device skips this block, so its middle label keeps "No Use".
                    devRpmi[2] = (Buffer[1] << 8) + Buffer[2];
                    devRpm2.Text = string.Format("{0} RPM", devRpmi[2]);
                }

                // PAM
                devPami[2] = (Buffer[3] << 8) + Buffer[4];
                devPam2.Text = string.Format("{0} mA", devPami[2]);
            }
            devBusy[2] = false;
        }

        // hilo3 : device 3
        public void DataInput3(int devNum)
        {
            // Device 3 reader; timer1_Tick creates a new thread for it on every poll.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText3;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 3
        private void DisplayText3(byte[] Buffer)
        {
            if (Type[3] == 2)       // CD3
            {
                devPwm3.Text = string.Format("R {0}%", Buffer[0]);
                devRpm3.Text = string.Format("G {0}%", Buffer[1]);
                devPam3.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[3] = Buffer[0];     // R
                devRpmi[3] = Buffer[1];     // G
                devPami[3] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[3] = Buffer[0];
                if (devPwmi[3] < 128)
                    devPwm3.Text = string.Format("F {0}%", devPwmi[3]);
                else
                    devPwm3.Text = string.Format("R {0}%", devPwmi[3] - 128);

                // RPM
                if (Type[3] == 1 || Type[3] == 4)
                {
                    // Bytes 0x0B and 0xB8 give 11 × 256 + 184 = 3000 RPM.
                    devRpmi[3] = (Buffer[1] << 8) + Buffer[2];
                    devRpm3.Text = string.Format("{0} RPM", devRpmi[3]);
                }

                // PAM
                devPami[3] = (Buffer[3] << 8) + Buffer[4];
                devPam3.Text = string.Format("{0} mA", devPami[3]);
            }
            devBusy[3] = false;
        }

        // hilo3 : device 4
        public void DataInput4(int devNum)
        {
            // Device 4 reader; the worker ends as soon as the reply is handed to the UI thread.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText4;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 4
        private void DisplayText4(byte[] Buffer)
        {
            if (Type[4] == 2)       // CD3
            {
                devPwm4.Text = string.Format("R {0}%", Buffer[0]);
                devRpm4.Text = string.Format("G {0}%", Buffer[1]);
                devPam4.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[4] = Buffer[0];     // R
                devRpmi[4] = Buffer[1];     // G
                devPami[4] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[4] = Buffer[0];
                if (devPwmi[4] < 128)
                    devPwm4.Text = string.Format("F {0}%", devPwmi[4]);
                else
                    devPwm4.Text = string.Format("R {0}%", devPwmi[4] - 128);

                // RPM
                if (Type[4] == 1 || Type[4] == 4)
                {
                    devRpmi[4] = (Buffer[1] << 8) + Buffer[2];
                    devRpm4.Text = string.Format("{0} RPM", devRpmi[4]);
                }

                // PAM
                devPami[4] = (Buffer[3] << 8) + Buffer[4];
                // Bytes 0x00 and 0x00 show "0 mA", and this value is stored in devPami[4] like any
                // other.
                devPam4.Text = string.Format("{0} mA", devPami[4]);
            }
            devBusy[4] = false;
        }

        // hilo3 : device 5
        public void DataInput5(int devNum)
        {
            // Device 5 reader; the Invoke call blocks this worker until DisplayText5 returns.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText5;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 5
        private void DisplayText5(byte[] Buffer)
        {
            if (Type[5] == 2)       // CD3
            {
                devPwm5.Text = string.Format("R {0}%", Buffer[0]);
                devRpm5.Text = string.Format("G {0}%", Buffer[1]);
                devPam5.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[5] = Buffer[0];     // R
                devRpmi[5] = Buffer[1];     // G
                devPami[5] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[5] = Buffer[0];
                // Values 0 to 127 are forward; 128 to 255 are reverse, shown minus 128.
                if (devPwmi[5] < 128)
                    devPwm5.Text = string.Format("F {0}%", devPwmi[5]);
                else
                    devPwm5.Text = string.Format("R {0}%", devPwmi[5] - 128);

                // RPM
                if (Type[5] == 1 || Type[5] == 4)
                {
                    devRpmi[5] = (Buffer[1] << 8) + Buffer[2];
                    devRpm5.Text = string.Format("{0} RPM", devRpmi[5]);
                }

                // PAM
                devPami[5] = (Buffer[3] << 8) + Buffer[4];
                devPam5.Text = string.Format("{0} mA", devPami[5]);
            }
            devBusy[5] = false;
        }

        // hilo3 : device 6
        public void DataInput6(int devNum)
        {
            // Device 6 reader; the socket comes from Server[6] via devNum.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText6;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 6
        private void DisplayText6(byte[] Buffer)
        {
            if (Type[6] == 2)       // CD3
            {
                devPwm6.Text = string.Format("R {0}%", Buffer[0]);
                devRpm6.Text = string.Format("G {0}%", Buffer[1]);
                devPam6.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[6] = Buffer[0];     // R
                devRpmi[6] = Buffer[1];     // G
                devPami[6] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[6] = Buffer[0];
                if (devPwmi[6] < 128)
                    devPwm6.Text = string.Format("F {0}%", devPwmi[6]);
                else
                    devPwm6.Text = string.Format("R {0}%", devPwmi[6] - 128);

                // RPM
                if (Type[6] == 1 || Type[6] == 4)
                {
                    // For type 4 the speed label is updated just as for type 1.
                    devRpmi[6] = (Buffer[1] << 8) + Buffer[2];
                    devRpm6.Text = string.Format("{0} RPM", devRpmi[6]);
                }

                // PAM
                devPami[6] = (Buffer[3] << 8) + Buffer[4];
                devPam6.Text = string.Format("{0} mA", devPami[6]);
            }
            devBusy[6] = false;
        }

        // hilo3 : device 7
        public void DataInput7(int devNum)
        {
            // Device 7 reader, same flow as device 0.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText7;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 7
        private void DisplayText7(byte[] Buffer)
        {
            if (Type[7] == 2)       // CD3
            {
                devPwm7.Text = string.Format("R {0}%", Buffer[0]);
                devRpm7.Text = string.Format("G {0}%", Buffer[1]);
                devPam7.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[7] = Buffer[0];     // R
                devRpmi[7] = Buffer[1];     // G
                devPami[7] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[7] = Buffer[0];
                if (devPwmi[7] < 128)
                    devPwm7.Text = string.Format("F {0}%", devPwmi[7]);
                else
                    devPwm7.Text = string.Format("R {0}%", devPwmi[7] - 128);

                // RPM
                if (Type[7] == 1 || Type[7] == 4)
                {
                    devRpmi[7] = (Buffer[1] << 8) + Buffer[2];
                    devRpm7.Text = string.Format("{0} RPM", devRpmi[7]);
                }

                // PAM
                devPami[7] = (Buffer[3] << 8) + Buffer[4];
                devPam7.Text = string.Format("{0} mA", devPami[7]);
            }
            // devBusy is the only flag that gates the next poll of slot 7, so it must be cleared
            // after the labels are written.
            devBusy[7] = false;
        }

        // hilo3 : device 8
        public void DataInput8(int devNum)
        {
            // Device 8 reader, same flow as device 0.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText8;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 8
        private void DisplayText8(byte[] Buffer)
        {
            // For type 2, devRpmi and devPami hold the G and B percentages, not a speed or a
            // current.
            if (Type[8] == 2)       // CD3
            {
                devPwm8.Text = string.Format("R {0}%", Buffer[0]);
                devRpm8.Text = string.Format("G {0}%", Buffer[1]);
                devPam8.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[8] = Buffer[0];     // R
                devRpmi[8] = Buffer[1];     // G
                devPami[8] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[8] = Buffer[0];
                if (devPwmi[8] < 128)
                    devPwm8.Text = string.Format("F {0}%", devPwmi[8]);
                else
                    devPwm8.Text = string.Format("R {0}%", devPwmi[8] - 128);

                // RPM
                if (Type[8] == 1 || Type[8] == 4)
                {
                    devRpmi[8] = (Buffer[1] << 8) + Buffer[2];
                    devRpm8.Text = string.Format("{0} RPM", devRpmi[8]);
                }

                // PAM
                devPami[8] = (Buffer[3] << 8) + Buffer[4];
                devPam8.Text = string.Format("{0} mA", devPami[8]);
            }
            devBusy[8] = false;
        }

        // hilo3 : device 9
        public void DataInput9(int devNum)
        {
            // Device 9 reader, same flow as device 0.
            byte[] inBuf = new byte[6];

            try
            {
                Server[devNum].Receive(inBuf, 6, 0);
                Display w = DisplayText9;
                this.Invoke(w, inBuf);
            }
            catch (SocketException)
            {
            }
        }

        // invoke display for device 9
        private void DisplayText9(byte[] Buffer)
        {
            if (Type[9] == 2)       // CD3
            {
                devPwm9.Text = string.Format("R {0}%", Buffer[0]);
                devRpm9.Text = string.Format("G {0}%", Buffer[1]);
                devPam9.Text = string.Format("B {0}%", Buffer[2]);
                devPwmi[9] = Buffer[0];     // R
                devRpmi[9] = Buffer[1];     // G
                devPami[9] = Buffer[2];     // B
            }
            else
            {
                // PWM
                devPwmi[9] = Buffer[0];
                if (devPwmi[9] < 128)
                    devPwm9.Text = string.Format("F {0}%", devPwmi[9]);
                else
                    devPwm9.Text = string.Format("R {0}%", devPwmi[9] - 128);

                // RPM
                if (Type[9] == 1 || Type[9] == 4)
                {
                    devRpmi[9] = (Buffer[1] << 8) + Buffer[2];
                    devRpm9.Text = string.Format("{0} RPM", devRpmi[9]);
                }

                // PAM
                devPami[9] = (Buffer[3] << 8) + Buffer[4];
                devPam9.Text = string.Format("{0} mA", devPami[9]);
            }
            // Slot 9 is polled again once timeTick comes back round to 9.
            devBusy[9] = false;
        }

        /// <summary>
        /// Sends each pending four-byte Command row to every device except the one being polled
        /// this tick, so a request and a command never go to the same socket in one tick.
        /// </summary>
        private void send_Command(int timeTick)
        {
            byte[] outBuf = new byte[4];

            for (int device = 0; device < 10; device++)
            {
                // cmdIssu marks a row as pending. It is cleared after the attempt whether the send
                // succeeded or threw, so a failed command is not retried.
                if (device != timeTick && cmdIssu[device])
                {
                    try
                    {
                        // The Command row is copied byte by byte into the shared outBuf before
                        // each send.
                        outBuf[0] = Command[device, 0];
                        outBuf[1] = Command[device, 1];
                        outBuf[2] = Command[device, 2];
                        outBuf[3] = Command[device, 3];
                        Server[device].Send(outBuf, 4, 0);
                        
                    }
                    catch (SocketException)
                    { }
                    cmdIssu[device] = false;
                }
                
            }
        }

        // hilo 1 thread link
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Only byte 0 is set for the request; bytes 1 to 3 stay zero.
            byte[] outBuf = new byte[4];
            // A fresh array is made on each tick, and only the entry for timeTick is ever filled.
            Thread[] thHilo3 = new Thread[10];

            // Unlinked devices and devices still waiting for a reply are skipped, so at most one
            // request per device is outstanding.
            if (devLink[timeTick] && !devBusy[timeTick])
            {
                // A device counts as active if its duty reaches minDuty or its last PWM reading is
                // nonzero and not 128; type 2 also counts the other two duties and the G and B
                // readings. Example: type 1 with devDuty1 below minDuty and devPwmi 130 is still
                // polled, but with devPwmi 128 it is not.
                if (devDuty1[timeTick] >= minDuty[timeTick] ||
                    (devPwmi[timeTick] > 0 && devPwmi[timeTick] != 128) ||
                    (Type[timeTick] == 2 && devDuty2[timeTick] >= minDuty[timeTick]) ||
                    (Type[timeTick] == 2 && devRpmi[timeTick] > 0) ||
                    (Type[timeTick] == 2 && devDuty3[timeTick] >= minDuty[timeTick]) ||
                    (Type[timeTick] == 2 && devPami[timeTick] > 0))
                {
                    // devBusy is set before the request so this slot is not polled again until
                    // DisplayTextN has shown the reply.
                    devBusy[timeTick] = true;

                    // request data
                    outBuf[0] = 9;

                    try
                    {
                        // The request goes out before the reader thread exists; if the send
                        // throws, no thread is created.
                        Server[timeTick].Send(outBuf, 4, 0);

                        switch (timeTick)
                        {
                            case 0:
                                // The device's watch timer is stopped and restarted around thread
                                // creation, so its interval counts from this request.
                                tmWatch0.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput0(0));
                                tmWatch0.Start();
                                break;
                            case 1:
                                tmWatch1.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput1(1));
                                tmWatch1.Start();
                                break;
                            case 2:
                                tmWatch2.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput2(2));
                                tmWatch2.Start();
                                break;
                            case 3:
                                tmWatch3.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput3(3));
                                tmWatch3.Start();
                                break;
                            case 4:
                                tmWatch4.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput4(4));
                                tmWatch4.Start();
                                break;
                            case 5:
                                tmWatch5.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput5(5));
                                tmWatch5.Start();
                                break;
                            case 6:
                                tmWatch6.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput6(6));
                                tmWatch6.Start();
                                break;
                            case 7:
                                tmWatch7.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput7(7));
                                tmWatch7.Start();
                                break;
                            case 8:
                                tmWatch8.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput8(8));
                                tmWatch8.Start();
                                break;
                            case 9:
                                tmWatch9.Stop();
                                thHilo3[timeTick] = new Thread(() => DataInput9(9));
                                tmWatch9.Start();
                                break;
                        }
                        // Starting the reader here keeps the blocking Receive off the UI thread;
                        // the tick returns without waiting for the reply.
                        thHilo3[timeTick].Start();

                        
                    }
                    catch (SocketException)
                    {
                        // No request went out, so no reply will clear devBusy: the next round
                        // polls this slot again.
                        devBusy[timeTick] = false;
                    }
                }
            }

            // Commands for the other nine devices go out on every tick, whether or not a poll
            // happened.
            send_Command(timeTick);
            // timeTick cycles through 0 to 9: from 3 it moves to 4, and from 9 back to 0.
            if (timeTick == 9)
                timeTick = 0;
            else
                timeTick++;
        }

        // event Stop_All
        private void button1_Click(object sender, EventArgs e)
        {
            // Only linked devices are stopped, and each one's readings are cleared through its own
            // clear_DispN because every slot has separate labels.
            for (int i = 0; i < 10; i++)
            {
                if (devLink[i])
                {
                    device_Stp(i);
                    switch (i)
                    {
                        case 0:  clear_Disp0(); break;
                        case 1:  clear_Disp1(); break;
                        case 2:  clear_Disp2(); break;
                        case 3:  clear_Disp3(); break;
                        case 4:  clear_Disp4(); break;
                        case 5:  clear_Disp5(); break;
                        case 6:  clear_Disp6(); break;
                        case 7:  clear_Disp7(); break;
                        case 8:  clear_Disp8(); break;
                        case 9:  clear_Disp9(); break;
                    }
                }
            }
        }

        // event Unlink_All
        private void button2_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 10; i++)
            {
                if (devLink[i])
                {
                    // Each unlink is tried on its own; a device whose unlink fails keeps its
                    // controls and the loop moves on.
                    if (device_Unlink(i))
                    {
                        switch (i)
                        {
                            case 0:  device_Unlink0(); break;
                            case 1:  device_Unlink1(); break;
                            case 2:  device_Unlink2(); break;
                            case 3:  device_Unlink3(); break;
                            case 4:  device_Unlink4(); break;
                            case 5:  device_Unlink5(); break;
                            case 6:  device_Unlink6(); break;
                            case 7:  device_Unlink7(); break;
                            case 8:  device_Unlink8(); break;
                            case 9:  device_Unlink9(); break;
                        }
                    }
                }
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // The chosen CSV path goes into textBox1, and button5 is enabled only after a file is
            // picked with OK.
            openFileDialog1.InitialDirectory = "C:\\Users\\Operator\\Documents\\Visual Studio 2015\\Projects\\WS10MS02A";
            openFileDialog1.Filter = "CSV files (*.csv)|*.csv";
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = openFileDialog1.FileName;
                button5.Enabled = true;
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Sets up the save dialog for a CSV path that goes into textBox2.
            saveFileDialog1.Filter = "CSV files (*.csv)|*.csv";
            saveFileDialog1.InitialDirectory = "C:\\Users\\Operator\\Documents\\Visual Studio 2015\\Projects\\WS10MS02A";
            saveFileDialog1.Title = "Save an CSV File";
            saveFileDialog1.RestoreDirectory = true;
            // The dialog result is not tested; the non-empty FileName check below decides whether
            // a path is taken and button7 enabled.
            saveFileDialog1.ShowDialog();

            if (saveFileDialog1.FileName != "")
            {
                textBox2.Text = saveFileDialog1.FileName;
                button7.Enabled = true;
            }

        }
    }
}
