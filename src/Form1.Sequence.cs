/*
 * Records, saves, loads and plays back a list of timed commands for ten device slots. Each cmdList
 * row holds four chars: a device digit or '*', a command letter or pause seconds, a duty and a
 * time, and topPtr counts the rows. Recording mode (button8 in, button10 out) locks the per-device
 * controls, and button9 appends pause rows. button7 writes the list to a text file and button5
 * reads it back, with the device addresses on the first line. Playback starts with button11 and
 * runs in timer2_Tick one row per tick, with nowPtr as the cursor. button12 sets breakFlag, which
 * each tick checks.
 */
using System;
using System.Windows.Forms;

namespace WS10MS03A
{
	public partial class Form1 : Form
	{
        /// <summary>
        /// Enters recording mode. Setting topPtr to 0 empties the list; old rows are overwritten
        /// later, not cleared. The per-device unlink, stop and reverse controls and buttons 1 and 2
        /// are blocked, button9 (add pause) and button10 (leave) are enabled, and memMode is set.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)  // MODE変更
        {
            // カウンターのクリア
            topPtr = 0;
            // cmdMem counts recorded rows and cmdRead counts loaded rows, so both start over at
            // zero here.
            cmdMem.Text = Convert.ToString(topPtr);
            cmdRead.Text = "0";

            for (int DevNo = 0; DevNo < 10; DevNo++)
            {
                // Each device has its own control fields, so the switch picks them by index.
                switch (DevNo)
                {
                    case 0:
                        buttUnl0.Enabled = false;
                        buttStp0.Enabled = false;
                        devRev0.Enabled = false;
                        break;
                    case 1:
                        buttUnl1.Enabled = false;
                        buttStp1.Enabled = false;
                        devRev1.Enabled = false;
                        break;
                    case 2:
                        buttUnl2.Enabled = false;
                        buttStp2.Enabled = false;
                        devRev2.Enabled = false;
                        break;
                    case 3:
                        buttUnl3.Enabled = false;
                        buttStp3.Enabled = false;
                        devRev3.Enabled = false;
                        break;
                    case 4:
                        buttUnl4.Enabled = false;
                        buttStp4.Enabled = false;
                        devRev4.Enabled = false;
                        break;
                    case 5:
                        buttUnl5.Enabled = false;
                        buttStp5.Enabled = false;
                        devRev5.Enabled = false;
                        break;
                    case 6:
                        buttUnl6.Enabled = false;
                        buttStp6.Enabled = false;
                        devRev6.Enabled = false;
                        break;
                    case 7:
                        buttUnl7.Enabled = false;
                        buttStp7.Enabled = false;
                        devRev7.Enabled = false;
                        break;
                    case 8:
                        buttUnl8.Enabled = false;
                        buttStp8.Enabled = false;
                        devRev8.Enabled = false;
                        break;
                    case 9:
                        buttUnl9.Enabled = false;
                        buttStp9.Enabled = false;
                        devRev9.Enabled = false;
                        break;
                }
            }
            button1.Enabled = false;
            button2.Enabled = false;
            button9.Enabled = true;
            button10.Enabled = true;
            button8.BackColor = System.Drawing.Color.Red;
            memMode = true;
        }
        /// <summary>
        /// Leaves recording mode. Controls come back only for linked devices, so unlinked slots
        /// stay disabled as button8 left them. Buttons 11 and 12 are enabled so the list just
        /// recorded can be run or stopped.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)  // MODE変更
        {
            for (int DevNo = 0; DevNo < 10; DevNo++)
            {
                if (devLink[DevNo] == true)
                {
                    switch (DevNo)
                    {
                        case 0:
                            buttUnl0.Enabled = true;
                            buttStp0.Enabled = true;
                            // The reverse control is offered only for devices whose Type is 1.
                            if (Type[DevNo] == 1)
                            {
                                devRev0.Enabled = true;
                            }
                            break;
                        case 1:
                            buttUnl1.Enabled = true;
                            buttStp1.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev1.Enabled = true;
                            }
                            break;
                        case 2:
                            buttUnl2.Enabled = true;
                            buttStp2.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev2.Enabled = true;
                            }
                            break;
                        case 3:
                            buttUnl3.Enabled = true;
                            buttStp3.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev3.Enabled = true;
                            }
                            break;
                        case 4:
                            buttUnl4.Enabled = true;
                            buttStp4.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev4.Enabled = true;
                            }
                            break;
                        case 5:
                            buttUnl5.Enabled = true;
                            buttStp5.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev5.Enabled = true;
                            }
                            break;
                        case 6:
                            buttUnl6.Enabled = true;
                            buttStp6.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev6.Enabled = true;
                            }
                            break;
                        case 7:
                            buttUnl7.Enabled = true;
                            buttStp7.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev7.Enabled = true;
                            }
                            break;
                        case 8:
                            buttUnl8.Enabled = true;
                            buttStp8.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev8.Enabled = true;
                            }
                            break;
                        case 9:
                            buttUnl9.Enabled = true;
                            buttStp9.Enabled = true;
                            if (Type[DevNo] == 1)
                            {
                                devRev9.Enabled = true;
                            }
                            break;
                    }
                }
            }
            button1.Enabled = true;
            button2.Enabled = true;
            button9.Enabled = false;
            button10.Enabled = false;
            button11.Enabled = true;
            button12.Enabled = true;
            button8.BackColor = System.Drawing.Color.GreenYellow;
            memMode = false;
        }
        /// <summary>
        /// Appends a pause row with '*' in the device, duty and time columns. numUd1's value is
        /// stored as a char code that timer2_Tick reads as seconds: 5 gives a 5000 ms wait. Once
        /// topPtr reaches 256 rows, the click is ignored without a message.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            if (topPtr < 256)
            {
                cmdList[topPtr, 0] = '*';
                // The cast from decimal drops any fraction, so 2.7 is stored as 2.
                cmdList[topPtr, 1] = (char)numUd1.Value;
                cmdList[topPtr, 2] = '*';
                cmdList[topPtr, 3] = '*';
                topPtr++;
                cmdMem.Text = Convert.ToString(topPtr);
            }
        }
        /// <summary>
        /// Links each device that a loaded file listed (devList) but that is not yet linked
        /// (devLink). Already linked devices are left alone. Buttons 11 and 12 are enabled even if
        /// no link was made.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            for (int DevNo = 0; DevNo < 10; DevNo++)
            {
                if (devLink[DevNo] == false && devList[DevNo] == true)
                {
                    switch (DevNo)
                    {
                        case 0:
                            device_Link0();
                            break;
                        case 1:
                            device_Link1();
                            break;
                        case 2:
                            device_Link2();
                            break;
                        case 3:
                            device_Link3();
                            break;
                        case 4:
                            device_Link4();
                            break;
                        case 5:
                            device_Link5();
                            break;
                        case 6:
                            device_Link6();
                            break;
                        case 7:
                            device_Link7();
                            break;
                        case 8:
                            device_Link8();
                            break;
                        case 9:
                            device_Link9();
                            break;
                    }
                }
            }
            button11.Enabled = true;
            button12.Enabled = true;
        }
        /// <summary>
        /// Writes the list to saveFileDialog1.FileName, replacing its contents. The file holds a
        /// line of ten comma-separated address fields, a fixed header line, then one line per row.
        /// A row of '3','I',50,10 becomes "3,Inc,50,10", and a 5 second pause becomes "*,5,*,*".
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            int DevNo;
            System.IO.StreamWriter file3 = new System.IO.StreamWriter(saveFileDialog1.FileName, false);
            // Lines end in CR LF on every system: button5_Click stops a field at the CR and then
            // reads the rest of the line.
            file3.NewLine = "\r\n";

            DevNo = 0;
            while (DevNo < 10)
            {
                // Only linked devices have their address saved. A device that is listed but not
                // linked gets '*' and comes back unlisted on reload.
                if (devLink[DevNo] == true)
                {
                    switch (DevNo)
                    {
                        case 0: file3.Write(devAdr0.Text); break;
                        case 1: file3.Write(devAdr1.Text); break;
                        case 2: file3.Write(devAdr2.Text); break;
                        case 3: file3.Write(devAdr3.Text); break;
                        case 4: file3.Write(devAdr4.Text); break;
                        case 5: file3.Write(devAdr5.Text); break;
                        case 6: file3.Write(devAdr6.Text); break;
                        case 7: file3.Write(devAdr7.Text); break;
                        case 8: file3.Write(devAdr8.Text); break;
                        case 9: file3.Write(devAdr9.Text); break;
                    }
                }
                else
                {
                    file3.Write("*");
                }
                // The tenth field ends the line instead of taking a comma, and button5 relies on
                // this by not skipping to a comma after device 9.
                if (DevNo == 9)
                {
                    file3.WriteLine();
                }
                else
                {
                    file3.Write(",");
                }
                DevNo++;
            }

            file3.WriteLine("Device,Command,Duty,AtTime");

            for (int I = 0; I < topPtr; I++)
            {
                file3.Write(cmdList[I, 0].ToString() + ",");
                // Command letters are spelled out, and button5 keeps only the first letter, so
                // Inc, Dec and Set load back as I, D and S. Any other code is written as its
                // number, which is how pause seconds appear.
                switch (cmdList[I, 1])
                {
                    case 'I':
                        file3.Write("Inc,");
                        break;
                    case 'D':
                        file3.Write("Dec,");
                        break;
                    case 'S':
                        file3.Write("Set,");
                        break;
                    default:
                        file3.Write((int)cmdList[I, 1] + ",");
                        break;
                }
                // Pause rows have '*' in the duty and time columns. Device rows store these values
                // as numbers, so a value of 42, the code of '*', is written as a number too.
                if (cmdList[I, 0] == '*')
                {
                    file3.Write("*,");
                }
                else
                {
                    file3.Write((int)cmdList[I, 2] + ",");
                }
                if (cmdList[I, 0] == '*')
                {
                    file3.WriteLine("*");
                }
                else
                {
                    file3.WriteLine((int)cmdList[I, 3]);
                }
            }
            // Close flushes the writer's buffer; text still buffered would otherwise never reach
            // the file.
            file3.Close();
        }
        /// <summary>
        /// Reads a file in button7's format from openFileDialog1.FileName, one char at a time. The
        /// first line sets devList and the address boxes, and the header line is skipped. Each
        /// later line becomes a cmdList row, leaving topPtr at the row count. devLink is not
        /// changed, so linking is left to button6, which this enables.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            // ss holds one address of at most 20 chars (the first char plus up to 19 more), with
            // room for the closing '\0'.
            char[] ss = new char[21];
            char z;
            int DevNo, I, J;
            System.IO.StreamReader file2 = new System.IO.StreamReader(openFileDialog1.FileName);

            // Every slot is cleared first, so a '*' field leaves that device unlisted.
            for (DevNo = 0; DevNo < 10; DevNo++)
            {
                devList[DevNo] = false;
            }

            for (DevNo = 0; DevNo < 10; DevNo++)
            {
                z = (char)file2.Read();
                if (z != '*')
                {
                    devList[DevNo] = true;
                    ss[0] = z;
                    J = 1;
                    for (I = 1; I < 20; I++)
                    {
                        z = (char)file2.Read();
                        if (z != '.' && (z < '0' || z > '9'))
                        {
                            break;
                        }
                        ss[J++] = z;
                    }
                    ss[J] = '\0';
                    switch (DevNo)
                    {
                        case 0:
                            devAdr0.Text = new string(ss, 0, J);
                            break;
                        case 1:
                            devAdr1.Text = new string(ss, 0, J);
                            break;
                        case 2:
                            devAdr2.Text = new string(ss, 0, J);
                            break;
                        case 3:
                            devAdr3.Text = new string(ss, 0, J);
                            break;
                        case 4:
                            devAdr4.Text = new string(ss, 0, J);
                            break;
                        case 5:
                            devAdr5.Text = new string(ss, 0, J);
                            break;
                        case 6:
                            devAdr6.Text = new string(ss, 0, J);
                            break;
                        case 7:
                            devAdr7.Text = new string(ss, 0, J);
                            break;
                        case 8:
                            devAdr8.Text = new string(ss, 0, J);
                            break;
                        case 9:
                            devAdr9.Text = new string(ss, 0, J);
                            break;
                    }
                }
                // Skips to the comma that ends this field. After '*' it reads past the comma;
                // after an address it usually stops at once, because the stopping char was the
                // comma. Device 9 has no trailing comma, so nothing is skipped.
                while (z != ',' && DevNo != 9)
                {
                    z = (char)file2.Read();
                }
            }
            // The first ReadLine finishes the address line (only the LF after the CR when device 9
            // has an address). The second drops the "Device,Command,Duty,AtTime" header.
            file2.ReadLine();
            file2.ReadLine();

            // Loaded rows replace the list from row 0.
            topPtr = 0;
            while (file2.Peek() > -1)
            {
                z = (char)file2.Read();
                // A digit in the first column marks a device row; any other first char is read as
                // a pause row.
                if (z >= '0' && z <= '9')
                {
                    cmdList[topPtr, 0] = z;  // デバイスIDの読み込み
                    z = (char)file2.Read();
                    while (z != ',')
                    {
                        z = (char)file2.Read();
                    }
                    // Only the first letter of the command word is kept ('I' from "Inc"), and the
                    // rest up to the comma is skipped.
                    cmdList[topPtr, 1] = (char)file2.Read();
                    z = (char)file2.Read();
                    while (z != ',')
                    {
                        z = (char)file2.Read();
                    }
                    I = 0;
                    z = (char)file2.Read();
                    // Digits build the number from left to right: for "50", 0*10+5 gives 5, then
                    // 5*10+0 gives 50. The comma stops the loop, and the next skip loop finds it
                    // at once.
                    while (z >= '0' && z <= '9')
                    {
                        I = I * 10 + z - '0';
                        z = (char)file2.Read();
                    }
                    cmdList[topPtr, 2] = (char)I;
                    while (z != ',')
                    {
                        z = (char)file2.Read();
                    }
                    I = 0;
                    z = (char)file2.Read();
                    while (z >= '0' && z <= '9')
                    {
                        I = I * 10 + z - '0';
                        // The time field ends at the CR, and ReadLine below drops the LF that
                        // remains.
                        z = (char)file2.Read();
                    }
                    cmdList[topPtr, 3] = (char)I;
                    file2.ReadLine();
                    topPtr++;
                }
                else
                {
                    // For a pause row, the digits of the second field become the seconds:
                    // "*,5,*,*" gives 5, and ReadLine drops the trailing "*,*".
                    cmdList[topPtr, 0] = '*';  // デバイスIDの読み込み
                    z = (char)file2.Read();
                    while (z != ',')
                    {
                        z = (char)file2.Read();
                    }
                    I = 0;
                    z = (char)file2.Read();
                    while (z >= '0' && z <= '9')
                    {
                        I = I * 10 + z - '0';
                        z = (char)file2.Read();
                    }
                    cmdList[topPtr, 1] = (char)I;
                    cmdList[topPtr, 2] = '*';
                    cmdList[topPtr, 3] = '*';
                    file2.ReadLine();
                    topPtr++;
                }
            }
            file2.Close();
            // cmdMem shows 0 because nothing was recorded, and cmdRead shows how many rows were
            // loaded.
            cmdMem.Text = "0";
            cmdRead.Text = Convert.ToString(topPtr);
            button6.Enabled = true;
            button11.Enabled = true;
            button12.Enabled = true;
        }
        /// <summary>
        /// Starts playback at row 0. The first tick comes after 10 ms, and each tick then sets the
        /// wait before the next one. Clearing breakFlag keeps a stop pressed while idle from ending
        /// the new run at once.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)  // 自動運転
        {
            nowPtr = 0;
            breakFlag = false;
            timer2.Interval = 10;
            timer2.Start();
            button11.BackColor = System.Drawing.Color.Red;
        }
        /// <summary>
        /// Only asks for a stop. timer2_Tick acts on it at its next tick, which can be a whole
        /// pause later. The button11 colour is reset at once.
        /// </summary>
        private void button12_Click(object sender, EventArgs e)  // Break
        {
            breakFlag = true;
            button11.BackColor = System.Drawing.Color.GreenYellow;
        }
        /// <summary>
        /// Runs one row per tick. The timer is stopped on entry and restarted only at the end, with
        /// the wait the row chose: 200 ms after a device row, or the pause seconds times 1000.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)  // 自動運転サイクルタイム
        {
            int CycTime = 200;
            timer2.Stop();
            // With looping off the run ends once nowPtr reaches topPtr. That last tick sends
            // nothing, so the final step still gets its full wait before the run stops. An empty
            // list ends at once, with looping on too.
            if ((checkBox1.Checked == true && topPtr > 0) || nowPtr < topPtr)
            {
                CycTime = 200;
                // With looping on, reaching the end wraps back to row 0, so the list repeats until
                // a break.
                if (nowPtr == topPtr)
                {
                    nowPtr = 0;
                }
                // For a pause row, every linked device gets device_Sync before the wait begins. A
                // 3 second pause puts the next tick 3000 ms away.
                if (cmdList[nowPtr, 0] == '*')
                {
                    for (int DevNo = 0; DevNo < 10; DevNo++)
                    {
                        if (devLink[DevNo] == true)
                        {
                            device_Sync(DevNo);
                        }
                    }
                    CycTime = cmdList[nowPtr, 1] * 1000;
                }
                else
                {
                    // The device digit minus '0' gives the slot index, so '3' gives 3. A row for
                    // an unlinked device sends nothing but still takes its 200 ms.
                    if (devLink[cmdList[nowPtr, 0] - '0'] == true)
                    {
                        // Duty and time are cast to byte, so a value above 255 keeps only its low
                        // byte: 300 becomes 44. Any command letter other than I, D or S sends
                        // nothing.
                        switch (cmdList[nowPtr, 1])
                        {
                            case 'I':
                                device_Inc(cmdList[nowPtr, 0] - '0', (byte)cmdList[nowPtr, 2], (byte)cmdList[nowPtr, 3]);
                                break;
                            case 'D':
                                device_Dec(cmdList[nowPtr, 0] - '0', (byte)cmdList[nowPtr, 2], (byte)cmdList[nowPtr, 3]);
                                break;
                            case 'S':
                                device_Set(cmdList[nowPtr, 0] - '0', (byte)cmdList[nowPtr, 2], (byte)cmdList[nowPtr, 3]);
                                break;
                        }
                    }
                }
            }
            // The break check comes after the row, so the row due at this tick is still sent. Then
            // each linked device is stopped and its display cleared. Returning without a restart
            // leaves timer2 stopped.
            if (breakFlag == true)
            {
                for (int DevNo = 0; DevNo < 10; DevNo++)
                {
                    if (devLink[DevNo] == true)
                    {
                        device_Stp(DevNo);
                        switch (DevNo)
                        {
                            case 0:
                                clear_Disp0();
                                break;
                            case 1:
                                clear_Disp1();
                                break;
                            case 2:
                                clear_Disp2();
                                break;
                            case 3:
                                clear_Disp3();
                                break;
                            case 4:
                                clear_Disp4();
                                break;
                            case 5:
                                clear_Disp5();
                                break;
                            case 6:
                                clear_Disp6();
                                break;
                            case 7:
                                clear_Disp7();
                                break;
                            case 8:
                                clear_Disp8();
                                break;
                            case 9:
                                clear_Disp9();
                                break;
                        }
                    }
                }
                breakFlag = false;
                return;
            }
            // Example with topPtr 2 and looping off: the first tick runs row 0 and nowPtr becomes
            // 1, the next runs row 1 and nowPtr becomes 2. The tick after that sends nothing,
            // finds nowPtr equal to topPtr, and ends the run.
            if (nowPtr != topPtr)
            {
                nowPtr++;
                timer2.Interval = CycTime;
                timer2.Start();
            }
            else
            {
                button11.BackColor = System.Drawing.Color.GreenYellow;
            }
        }
        /// <summary>
        /// Each watch timer fires once, because it is stopped on entry. device_Unlink0 runs only
        /// when device_Unlink(0) returns true. The handlers for slots 1 to 9 below repeat this with
        /// their own index.
        /// </summary>
        private void tmWatch0_Tick(object sender, EventArgs e)  // デバイス切断
        {
            tmWatch0.Stop();
            if (device_Unlink(0) == true)
            {
                device_Unlink0();
            }
        }
        private void tmWatch1_Tick(object sender, EventArgs e)
        {
            tmWatch1.Stop();
            if (device_Unlink(1) == true)
            {
                device_Unlink1();
            }
        }
        private void tmWatch2_Tick(object sender, EventArgs e)
        {
            tmWatch2.Stop();
            if (device_Unlink(2) == true)
            {
                device_Unlink2();
            }
        }
        private void tmWatch3_Tick(object sender, EventArgs e)
        {
            tmWatch3.Stop();
            if (device_Unlink(3) == true)
            {
                device_Unlink3();
            }
        }
        private void tmWatch4_Tick(object sender, EventArgs e)
        {
            tmWatch4.Stop();
            if (device_Unlink(4) == true)
            {
                device_Unlink4();
            }
        }
        private void tmWatch5_Tick(object sender, EventArgs e)
        {
            tmWatch5.Stop();
            if (device_Unlink(5) == true)
            {
                device_Unlink5();
            }
        }
        private void tmWatch6_Tick(object sender, EventArgs e)
        {
            tmWatch6.Stop();
            if (device_Unlink(6) == true)
            {
                device_Unlink6();
            }
        }
        private void tmWatch7_Tick(object sender, EventArgs e)
        {
            tmWatch7.Stop();
            if (device_Unlink(7) == true)
            {
                device_Unlink7();
            }
        }
        private void tmWatch8_Tick(object sender, EventArgs e)
        {
            tmWatch8.Stop();
            if (device_Unlink(8) == true)
            {
                device_Unlink8();
            }
        }
        /// <summary>
        /// Last slot of the same pattern: a true result from device_Unlink(9) leads to
        /// device_Unlink9.
        /// </summary>
        private void tmWatch9_Tick(object sender, EventArgs e)
        {
            tmWatch9.Stop();
            if (device_Unlink(9) == true)
            {
                device_Unlink9();
            }
        }
        /// <summary>
        /// Disposes the components container only on an explicit Dispose, when disposing is true,
        /// then lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
