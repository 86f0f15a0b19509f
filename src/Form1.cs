/*
 * Manages up to ten network output devices from one form, each slot with its own row of controls
 * and its own entry in every per-slot array allocated in Form1_Load. Linking a slot opens a TCP
 * connection to port 10001, sends an identify message and reads the device type and minimum duty
 * from the reply. The type then sets the captions and which controls are enabled. Set, Inc, Dec
 * and Stop clicks go through device_Command, which writes a four-byte message into Command, flags
 * it in cmdIssu and updates the commanded duty arrays. In record mode, Set, Inc and Dec instead
 * append a four-character row to cmdList and advance topPtr.
 */
namespace WS10MS03A {
 using System;
 using System.Drawing;
 using System.Net.Sockets;
 using System.Windows.Forms;

 public partial class Form1 : Form {
  // Device types: 0 none, 1 reversible motor with speed reading, 2 RGB LED,
  // 3 single output with no speed reading, 4 motor with speed reading and no reverse.
  private int[] Type;
  // One name per type, indexed by Type; at most 10 characters to fit the name box.
  private string[] devName = { "          ", "DC Motor", "RGB LED", "Lamp", "Fan" };
  /// <summary>
  /// While memMode is true, the Set, Inc and Dec handlers store rows instead of sending them.
  /// Unlinking a slot in this mode also leaves those three buttons enabled.
  /// </summary>
  private bool memMode;                // record mode (Memory Start .. Memory End)
  /// <summary>
  /// topPtr is both the next free row and the count shown in cmdMem. Each stored click advances it
  /// by one, and the handlers stop storing once it reaches 256, the row count allocated in
  /// Form1_Load.
  /// </summary>
  private int topPtr, nowPtr;          // rows held in cmdList, row being replayed
  private int timeTick;                // slot polled by this timer1 tick
  private bool breakFlag;
  /// <summary>
  /// Each cell is a char: the slot digit, the letter 'S', 'I' or 'D', then the value and the time
  /// cast straight to char. A reverse Set of 50 is therefore stored as char 178.
  /// </summary>
  private char[,] cmdList;             // [row, slot digit / command letter / value / seconds]
  /// <summary>
  /// Indexed by slot 0 to 9. devLink is set by device_Link and cleared by device_Unlink, which does
  /// nothing for a slot whose flag is false. cmdIssu marks a pending Command row; device_Command
  /// sets it and a successful link clears it, as it does devBusy.
  /// </summary>
  private bool[] devLink, devList, devBusy, cmdIssu;
  /// <summary>
  /// Zeroed on a successful link and again by each clear_Disp method, which resets them together
  /// with the reading labels.
  /// </summary>
  private int[] devPwmi, devRpmi, devPami;           // last readings
  /// <summary>
  /// devDuty1 holds the magnitude without the reverse offset, so Set with duty 178 stores 50.
  /// minDuty comes from the second byte of the identify reply, and the Dec handlers compare
  /// devDuty1 against it.
  /// </summary>
  private int[] devDuty1, devDuty2, devDuty3, minDuty;  // commanded duty (R, G, B on type 2)
  /// <summary>
  /// One socket per slot. device_Link creates it, and it is closed by a failed link or by
  /// device_Unlink.
  /// </summary>
  private Socket[] Server;
  private byte[,] Command;             // [slot, code / value / seconds / 0] sent by send_Command
  /// <summary>
  /// Every slot connects to this same port; only the address typed into the slot's box differs.
  /// </summary>
  private const int Port = 10001;
  public delegate void Display(byte[] Buffer);

  /// <summary>
  /// Allocates every per-slot array with ten entries and cmdList with 256 rows. The arrays are null
  /// until this runs, so no link or button handler can work before the form has loaded.
  /// </summary>
  private void Form1_Load(object sender, EventArgs e) {
        Type = new int[10];
        devLink = new bool[10];
        devList = new bool[10];
        devBusy = new bool[10];
        cmdIssu = new bool[10];
        devPwmi = new int[10];
        devRpmi = new int[10];
        devPami = new int[10];
        devDuty1 = new int[10];
        devDuty2 = new int[10];
        devDuty3 = new int[10];
        minDuty = new int[10];
        Server = new Socket[10];
        Command = new byte[10, 4];
        cmdList = new char[256, 4];
  }
  /// <summary>
  /// Opens a fresh TCP socket for the slot, connects, sends the identify message and reads the
  /// reply. Reply byte 0 is the type and byte 1 the minimum duty. A zero type is turned into a
  /// SocketException so that it takes the same path as a network failure: the socket is closed and
  /// 0 is returned, and no slot state changes.
  /// </summary>
  private int device_Link(int dev, string adr) {  // returns the device type, 0 when it cannot link
        // The identify message uses the same four-byte layout as Command rows, code first, with
        // the other three bytes zero.
        byte[] outBuf = { 8 /* identify */, 0, 0, 0 };
        byte[] inBuf = new byte[6];
        // The socket is stored before connecting so that the catch block can close the same object
        // whatever step failed.
        Server[dev] = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try {
            // Connect, Send and Receive are blocking calls. Here they run on the UI thread of the
            // click, so the form waits until the device answers or the call fails.
            Server[dev].Connect(adr, Port);
            Server[dev].Send(outBuf, 4, 0);
            // Receive may return fewer than six bytes, and the bytes not filled stay 0. If the
            // device closes without replying, inBuf[0] is still 0, so the check below fails the
            // link.
            Server[dev].Receive(inBuf, 6, 0);
            if (inBuf[0] == 0) throw new SocketException();  // no type: no device
        } catch (SocketException) {
            // Only SocketException is caught. Closing here means a slot that failed to link holds
            // no open connection.
            Server[dev].Close();
            return 0;
        }
        // These resets run only after a successful identify, so a failed link leaves the slot's
        // earlier duty and reading values untouched.
        minDuty[dev] = inBuf[1];
        devLink[dev] = true;
        devBusy[dev] = false;
        cmdIssu[dev] = false;
        devDuty1[dev] = 0; devDuty2[dev] = 0; devDuty3[dev] = 0;
        devPwmi[dev] = 0; devRpmi[dev] = 0; devPami[dev] = 0;
        // The caller stores this in Type, and Type then indexes devName, the captions and the type
        // checks in every handler.
        return inBuf[0];
  }
  /// <summary>
  /// Returns false without touching anything when the slot is not linked. The unlink click handlers
  /// use that result to skip their display reset.
  /// </summary>
  private bool device_Unlink(int dev) {
        if (devLink[dev] == false) return false;
        Server[dev].Close();
        devLink[dev] = false;
        // Type is zeroed before the caller runs clear_Disp. That method therefore takes its
        // non-RGB branch: for example, a former LED slot shows "0%", "0 RPM" and "0 mA".
        Type[dev] = 0;
        return true;
  }
  // Messages are [code, value, seconds, 0]: 1 Set, 2 Inc, 3 Dec, 4 Stop, 5 Sync, 8 identify, 9 request data.
  private void device_Command(int dev, byte code, byte value, byte sec) {  // sent on the next timer1 tick
        // Each slot has only one Command row. A second call before the pending message goes out
        // overwrites the first, and cmdIssu stays true.
        Command[dev, 0] = code;
        Command[dev, 1] = value;
        Command[dev, 2] = sec;
        // The fourth byte is always 0 in every message built here.
        Command[dev, 3] = 0;
        cmdIssu[dev] = true;
  }
  /// <summary>
  /// Sends code 1. Values of 128 and above carry the reverse flag, and only the remainder is kept
  /// as the commanded duty. For example, duty 178 sends 178 and stores 50, while duty 40 stores 40.
  /// </summary>
  private void device_Set(int dev, byte duty, byte sec) {  // duty + 128 = reverse on type 1; R on type 2
        device_Command(dev, 1, duty, sec);
        // This subtraction also runs for RGB devices, so a red value of 128 or more would be
        // stored minus 128.
        if (duty >= 128) devDuty1[dev] = duty - 128;
        else devDuty1[dev] = duty;
  }
  /// <summary>
  /// Sends code 2 with the step. On an RGB device the value replaces the green record. Otherwise it
  /// is added to devDuty1 and capped at 100: for example, 90 plus a step of 20 gives 100.
  /// </summary>
  private void device_Inc(int dev, byte step, byte sec) {  // G on type 2
        device_Command(dev, 2, step, sec);
        // The type is read at call time, so an unlinked slot with Type 0 takes the additive
        // branch.
        if (Type[dev] == 2) devDuty2[dev] = step;
        else devDuty1[dev] = Math.Min(devDuty1[dev] + step, 100);
  }
  /// <summary>
  /// Sends code 3 with the step. On an RGB device the value replaces the blue record. Otherwise it
  /// is subtracted and floored at 0: for example, 10 minus a step of 25 gives 0, not -15.
  /// </summary>
  private void device_Dec(int dev, byte step, byte sec) {  // B on type 2
        device_Command(dev, 3, step, sec);
        if (Type[dev] == 2) devDuty3[dev] = step;
        else devDuty1[dev] = Math.Max(devDuty1[dev] - step, 0);
  }
  /// <summary>
  /// Sends code 4 with value and time 0 and zeroes all three duty records, whatever the type.
  /// </summary>
  private void device_Stp(int dev) {
        device_Command(dev, 4, 0, 0);
        devDuty1[dev] = 0; devDuty2[dev] = 0; devDuty3[dev] = 0;
  }
  /// <summary>
  /// Sends code 5 only; unlike the other command methods it leaves the duty records unchanged.
  /// </summary>
  private void device_Sync(int dev) {
        device_Command(dev, 5, 0, 0);
  }
  /// <summary>
  /// Called after Stop, after a Dec that leaves the duty below minDuty, and at the end of
  /// unlinking. It reads Type[0] at call time.
  /// </summary>
  private void clear_Disp0() {
        // Back to the zero captions that device_Link0 shows for the type; zero readings stop the polling.
        if (Type[0] == 2) { devPwm0.Text = "R 0%"; devRpm0.Text = "G 0%"; devPam0.Text = "B 0%"; }
        else { devPwm0.Text = "0%"; devRpm0.Text = (Type[0] == 3) ? "No Use" : "0 RPM"; devPam0.Text = "0 mA"; }
        devPwmi[0] = 0; devRpmi[0] = 0; devPami[0] = 0;
  }
  /// <summary>
  /// Link button for slot 0; all link work is in device_Link0.
  /// </summary>
  private void buttLnk0_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link0();
  }
  /// <summary>
  /// Links slot 0 from the address box and fits the controls to the reported type. On failure the
  /// name shows "CANT CONCT" and the buttons stay as they were.
  /// </summary>
  private void device_Link0() {
        devNam0.Text="          ";  // Fix LabelのBorderStyleは認めよう
        // device_Link runs only if the address contains a dot. Without one, Type[0] keeps its
        // value, which is 0 after load or unlink, so the slot reports "CANT CONCT" without trying
        // the network.
        if (devAdr0.Text.Contains(".")) Type[0] = device_Link(0,devAdr0.Text);  // Linkを１回だけにする処理
        if (Type[0] != 0) {                   //  Linked
            // Safe to index here only because Type[0] is nonzero and device_Link returned it from
            // the reply.
            devNam0.Text = devName[Type[0]];
            // Lime marks a linked address box, and device_Unlink0 sets it back to white.
            devAdr0.BackColor = Color.Lime;
            // Link is disabled while linked and Unlink is enabled, so the pair alternates. Set,
            // Inc, Dec and Stop become usable only after this point.
            buttLnk0.Enabled = false;
            buttUnl0.Enabled = true;
            buttSet0.Enabled = true;
            buttInc0.Enabled = true;
            buttDec0.Enabled = true;
            buttStp0.Enabled = true;
            // Types 1, 3 and 4 share the single-output captions. Type 2 relabels the three buttons
            // and three readings as the red, green and blue channels. Any other nonzero type
            // matches no case and keeps the previous captions.
            switch(Type[0]) {
             case 1:
             case 3:
             case 4:
               buttSet0.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc0.Text = "Inc";
               buttDec0.Text = "Dec";
               devPwm0.Text = "0%";
               devPam0.Text = "0 mA";
               // Only type 1 can reverse, so only it gets the Reverse check enabled. Its state is
               // added as +128 in the Set handler.
               if (Type[0] == 1) {
                 devRpm0.Text = "0 RPM";
                 devRev0.Enabled = true;   //  Reverse ON
               } else {
                 // Type 3 has no speed reading, so its speed label shows "No Use" instead of a
                 // zero.
                 if (Type[0] == 3) {
                   devRpm0.Text = "No Use";
                   devRev0.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm0.Text = "0 RPM";
                   devRev0.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             // Set, Inc and Dec now carry R, G and B, which matches device_Set, device_Inc and
             // device_Dec storing into devDuty1, devDuty2 and devDuty3 for type 2.
             case 2:
               buttSet0.Text = "Set R";
               buttInc0.Text = "Set G";
               buttDec0.Text = "Set B";
               devPwm0.Text = "R 0%";
               devRpm0.Text = "G 0%";
               devPam0.Text = "B 0%";
               devRev0.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam0.Text="CANT CONCT";
  }
  /// <summary>
  /// device_Unlink returns false for a slot that was not linked, so the controls are reset only
  /// after a socket was closed.
  /// </summary>
  private void buttUnl0_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(0)) device_Unlink0();
  }
  /// <summary>
  /// Returns slot 0's controls to the unlinked state and resets the readings through clear_Disp0.
  /// Type[0] has already been zeroed by device_Unlink.
  /// </summary>
  private void device_Unlink0() {
        devNam0.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr0.BackColor = Color.White;
        buttLnk0.Enabled = true;
        buttUnl0.Enabled = false;
        // In record mode Set, Inc and Dec stay enabled, so clicks for this now unlinked slot can
        // still be stored as rows. Only outside record mode is the Reverse check also cleared.
        if (memMode==false) {
            buttSet0.Enabled = false;
            buttInc0.Enabled = false;
            buttDec0.Enabled = false;
            devRev0.Checked = false;                    //  'Reverse Off
        }
        // Stop and Reverse are disabled in both modes, because Stop always sends rather than
        // records.
        buttStp0.Enabled = false;
        devRev0.Enabled = false;                    //  'Reverse OFF
        clear_Disp0();
  }
  /// <summary>
  /// Set for slot 0. In normal mode it sends the value from numPwm0, plus 128 when Reverse is
  /// checked, with the time from numSat0. In record mode it stores an 'S' row instead.
  /// </summary>
  private void buttSet0_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '0'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '0';
            cmdList[topPtr,  1] = 'S';
            // The same +128 offset used on the wire is baked into the stored value, so a replayed
            // row carries the direction with it.
            if (devRev0.Checked==true) cmdList[topPtr,  2] = (char)(numPwm0.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm0.Value;
            cmdList[topPtr,  3] = (char)numSat0.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // Convert.ToByte rounds the decimal to a whole number and throws OverflowException
            // above 255. With Reverse checked the sum stays in range only while the value is at
            // most 127.
            if (devRev0.Checked) device_Set(0,Convert.ToByte(numPwm0.Value+128),Convert.ToByte(numSat0.Value));
            else device_Set(0,Convert.ToByte(numPwm0.Value),Convert.ToByte(numSat0.Value));
            // After a Set, the direction cannot change until Stop re-enables the Reverse check for
            // a type 1 device.
            devRev0.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 0: records an 'I' row in record mode, otherwise sends the step in numInc0 with
  /// the time in numIat0 through device_Inc.
  /// </summary>
  private void buttInc0_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '0';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc0.Value;
            cmdList[topPtr,  3] = (char)numIat0.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // The Reverse check is not touched here, so Inc never changes direction.
            device_Inc(0,Convert.ToByte(numInc0.Value),Convert.ToByte(numIat0.Value));
        }
  }
  /// <summary>
  /// Dec for slot 0: records a 'D' row in record mode, otherwise sends the step in numDec0 with the
  /// time in numDat0 through device_Dec.
  /// </summary>
  private void buttDec0_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '0';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec0.Value;
            cmdList[topPtr,  3] = (char)numDat0.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(0,Convert.ToByte(numDec0.Value),Convert.ToByte(numDat0.Value));
            //  ClearしたdevPwm0などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[0] != 2 && Type[0] != 3 && devDuty1[0] < minDuty[0]) clear_Disp0();
        }
  }
  /// <summary>
  /// Stop is never recorded: even in record mode it queues code 4 through device_Stp and zeroes the
  /// slot's duty records and display.
  /// </summary>
  private void buttStp0_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(0);
            // Re-enables Reverse only for type 1, which undoes the lock set by a Set click.
            if (Type[0] == 1) devRev0.Enabled = true;
            clear_Disp0();
  }
  /// <summary>
  /// Same reset as clear_Disp0 for slot 1, reading Type[1] at call time; after unlink that value is
  /// 0.
  /// </summary>
  private void clear_Disp1() {
        if (Type[1] == 2) { devPwm1.Text = "R 0%"; devRpm1.Text = "G 0%"; devPam1.Text = "B 0%"; }
        else { devPwm1.Text = "0%"; devRpm1.Text = (Type[1] == 3) ? "No Use" : "0 RPM"; devPam1.Text = "0 mA"; }
        devPwmi[1] = 0; devRpmi[1] = 0; devPami[1] = 0;
  }
  private void buttLnk1_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link1();
  }
  /// <summary>
  /// Links slot 1 from devAdr1 the same way as device_Link0. An address without a dot never reaches
  /// the network, and a failed link leaves the buttons unchanged.
  /// </summary>
  private void device_Link1() {
        devNam1.Text="          ";  // Fix LabelのBorderStyleは認めよう
        // The returned type, or 0, replaces Type[1] only when the dot check passes.
        if (devAdr1.Text.Contains(".")) Type[1] = device_Link(1,devAdr1.Text);  // Linkを１回だけにする処理
        if (Type[1] != 0) {                   //  Linked
            devNam1.Text = devName[Type[1]];
            devAdr1.BackColor = Color.Lime;
            buttLnk1.Enabled = false;
            buttUnl1.Enabled = true;
            buttSet1.Enabled = true;
            buttInc1.Enabled = true;
            buttDec1.Enabled = true;
            buttStp1.Enabled = true;
            // Caption choice per type for slot 1: types 1, 3 and 4 get single-output labels, and
            // type 2 gets R, G and B.
            switch(Type[1]) {
             case 1:
             case 3:
             case 4:
               buttSet1.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc1.Text = "Inc";
               buttDec1.Text = "Dec";
               devPwm1.Text = "0%";
               devPam1.Text = "0 mA";
               // Only a type 1 device on this slot can turn Reverse on.
               if (Type[1] == 1) {
                 devRpm1.Text = "0 RPM";
                 devRev1.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[1] == 3) {
                   devRpm1.Text = "No Use";
                   devRev1.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm1.Text = "0 RPM";
                   devRev1.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet1.Text = "Set R";
               buttInc1.Text = "Set G";
               buttDec1.Text = "Set B";
               devPwm1.Text = "R 0%";
               devRpm1.Text = "G 0%";
               devPam1.Text = "B 0%";
               devRev1.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam1.Text="CANT CONCT";
  }
  /// <summary>
  /// Resets slot 1's controls only when device_Unlink actually closed a socket.
  /// </summary>
  private void buttUnl1_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(1)) device_Unlink1();
  }
  /// <summary>
  /// As for slot 0, record mode keeps Set, Inc and Dec enabled for slot 1 so that rows can still be
  /// stored after unlinking.
  /// </summary>
  private void device_Unlink1() {
        devNam1.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr1.BackColor = Color.White;
        buttLnk1.Enabled = true;
        buttUnl1.Enabled = false;
        if (memMode==false) {
            buttSet1.Enabled = false;
            buttInc1.Enabled = false;
            buttDec1.Enabled = false;
            devRev1.Checked = false;                    //  'Reverse Off
        }
        buttStp1.Enabled = false;
        devRev1.Enabled = false;                    //  'Reverse OFF
        clear_Disp1();
  }
  /// <summary>
  /// Set for slot 1, reading numPwm1, numSat1 and devRev1. In normal mode, Convert.ToByte overflows
  /// if the reversed sum passes 255.
  /// </summary>
  private void buttSet1_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '1'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '1';
            cmdList[topPtr,  1] = 'S';
            if (devRev1.Checked==true) cmdList[topPtr,  2] = (char)(numPwm1.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm1.Value;
            cmdList[topPtr,  3] = (char)numSat1.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            if (devRev1.Checked) device_Set(1,Convert.ToByte(numPwm1.Value+128),Convert.ToByte(numSat1.Value));
            else device_Set(1,Convert.ToByte(numPwm1.Value),Convert.ToByte(numSat1.Value));
            // Locks the direction until Stop on a type 1 device.
            devRev1.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 1: an 'I' row in record mode, otherwise device_Inc with numInc1 and numIat1. With
  /// a full list in record mode the click does nothing.
  /// </summary>
  private void buttInc1_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '1';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc1.Value;
            cmdList[topPtr,  3] = (char)numIat1.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(1,Convert.ToByte(numInc1.Value),Convert.ToByte(numIat1.Value));
        }
  }
  /// <summary>
  /// Dec for slot 1: a 'D' row in record mode, otherwise device_Dec with numDec1 and numDat1.
  /// </summary>
  private void buttDec1_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '1';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec1.Value;
            cmdList[topPtr,  3] = (char)numDat1.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(1,Convert.ToByte(numDec1.Value),Convert.ToByte(numDat1.Value));
            //  ClearしたdevPwm1などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[1] != 2 && Type[1] != 3 && devDuty1[1] < minDuty[1]) clear_Disp1();
        }
  }
  /// <summary>
  /// Stop for slot 1 always sends, records nothing and resets the display.
  /// </summary>
  private void buttStp1_Click(object sender,EventArgs e) {  // ５ｆ．３４ ［停止］０１
            device_Stp(1);
            if (Type[1] == 1) devRev1.Enabled = true;
            clear_Disp1();
  }
  /// <summary>
  /// Reset of slot 2's readings and labels; an RGB type keeps the R, G and B captions.
  /// </summary>
  private void clear_Disp2() {
        if (Type[2] == 2) { devPwm2.Text = "R 0%"; devRpm2.Text = "G 0%"; devPam2.Text = "B 0%"; }
        else { devPwm2.Text = "0%"; devRpm2.Text = (Type[2] == 3) ? "No Use" : "0 RPM"; devPam2.Text = "0 mA"; }
        devPwmi[2] = 0; devRpmi[2] = 0; devPami[2] = 0;
  }
  private void buttLnk2_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link2();
  }
  /// <summary>
  /// Links slot 2 from devAdr2 and sets captions by the type returned, following the same pattern
  /// as slot 0.
  /// </summary>
  private void device_Link2() {
        devNam2.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr2.Text.Contains(".")) Type[2] = device_Link(2,devAdr2.Text);  // Linkを１回だけにする処理
        if (Type[2] != 0) {                   //  Linked
            devNam2.Text = devName[Type[2]];
            devAdr2.BackColor = Color.Lime;
            buttLnk2.Enabled = false;
            buttUnl2.Enabled = true;
            buttSet2.Enabled = true;
            buttInc2.Enabled = true;
            buttDec2.Enabled = true;
            buttStp2.Enabled = true;
            // Types 1, 3 and 4 share the Set to, Inc and Dec captions; type 2 relabels them for
            // colour channels.
            switch(Type[2]) {
             case 1:
             case 3:
             case 4:
               buttSet2.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc2.Text = "Inc";
               buttDec2.Text = "Dec";
               devPwm2.Text = "0%";
               devPam2.Text = "0 mA";
               if (Type[2] == 1) {
                 devRpm2.Text = "0 RPM";
                 devRev2.Enabled = true;   //  Reverse ON
               } else {
                 // Type 3 on slot 2 reports no speed, hence "No Use".
                 if (Type[2] == 3) {
                   devRpm2.Text = "No Use";
                   devRev2.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm2.Text = "0 RPM";
                   devRev2.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet2.Text = "Set R";
               buttInc2.Text = "Set G";
               buttDec2.Text = "Set B";
               devPwm2.Text = "R 0%";
               devRpm2.Text = "G 0%";
               devPam2.Text = "B 0%";
               devRev2.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam2.Text="CANT CONCT";
  }
  /// <summary>
  /// device_Unlink(2) guards the reset, so clicking on an unlinked slot 2 changes nothing.
  /// </summary>
  private void buttUnl2_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(2)) device_Unlink2();
  }
  /// <summary>
  /// Clears slot 2's name and colour and re-enables Link. In record mode Set, Inc and Dec stay
  /// usable for recording.
  /// </summary>
  private void device_Unlink2() {
        devNam2.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr2.BackColor = Color.White;
        buttLnk2.Enabled = true;
        buttUnl2.Enabled = false;
        if (memMode==false) {
            buttSet2.Enabled = false;
            buttInc2.Enabled = false;
            buttDec2.Enabled = false;
            devRev2.Checked = false;                    //  'Reverse Off
        }
        buttStp2.Enabled = false;
        devRev2.Enabled = false;                    //  'Reverse OFF
        clear_Disp2();
  }
  private void buttSet2_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // In record mode the click is stored as one four-character row of cmdList instead of being
        // sent: slot digit, command letter 'S', output value, time value. Only 256 rows fit. Once
        // topPtr reaches 256 the click is dropped: in record mode nothing is sent to the device.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '2';
            cmdList[topPtr,  1] = 'S';
            if (devRev2.Checked==true) cmdList[topPtr,  2] = (char)(numPwm2.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm2.Value;
            // The cast to char drops any fraction of the NumericUpDown value before it is stored.
            cmdList[topPtr,  3] = (char)numSat2.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // Normal mode sends through device_Set. For example, 60 with Reverse checked becomes
            // byte 188, and devDuty1[2] records 60.
            if (devRev2.Checked) device_Set(2,Convert.ToByte(numPwm2.Value+128),Convert.ToByte(numSat2.Value));
            else device_Set(2,Convert.ToByte(numPwm2.Value),Convert.ToByte(numSat2.Value));
            // Reverse stays locked until Stop, and Stop re-enables it only for type 1.
            devRev2.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 2: records or sends the step from numInc2 with the time from numIat2.
  /// </summary>
  private void buttInc2_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '2';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc2.Value;
            cmdList[topPtr,  3] = (char)numIat2.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(2,Convert.ToByte(numInc2.Value),Convert.ToByte(numIat2.Value));
        }
  }
  /// <summary>
  /// Dec for slot 2: records or sends the step from numDec2 with the time from numDat2.
  /// </summary>
  private void buttDec2_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '2';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec2.Value;
            cmdList[topPtr,  3] = (char)numDat2.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(2,Convert.ToByte(numDec2.Value),Convert.ToByte(numDat2.Value));
            //  ClearしたdevPwm2などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[2] != 2 && Type[2] != 3 && devDuty1[2] < minDuty[2]) clear_Disp2();
        }
  }
  /// <summary>
  /// Stop for slot 2 sends in either mode and clears the readings.
  /// </summary>
  private void buttStp2_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(2);
            if (Type[2] == 1) devRev2.Enabled = true;
            clear_Disp2();
  }
  /// <summary>
  /// Reset of slot 3's labels and readings by its current type.
  /// </summary>
  private void clear_Disp3() {
        if (Type[3] == 2) { devPwm3.Text = "R 0%"; devRpm3.Text = "G 0%"; devPam3.Text = "B 0%"; }
        else { devPwm3.Text = "0%"; devRpm3.Text = (Type[3] == 3) ? "No Use" : "0 RPM"; devPam3.Text = "0 mA"; }
        devPwmi[3] = 0; devRpmi[3] = 0; devPami[3] = 0;
  }
  private void buttLnk3_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link3();
  }
  /// <summary>
  /// Links slot 3 from devAdr3; the dot check gates the network call.
  /// </summary>
  private void device_Link3() {
        devNam3.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr3.Text.Contains(".")) Type[3] = device_Link(3,devAdr3.Text);  // Linkを１回だけにする処理
        if (Type[3] != 0) {                   //  Linked
            devNam3.Text = devName[Type[3]];
            devAdr3.BackColor = Color.Lime;
            buttLnk3.Enabled = false;
            buttUnl3.Enabled = true;
            buttSet3.Enabled = true;
            buttInc3.Enabled = true;
            buttDec3.Enabled = true;
            buttStp3.Enabled = true;
            // Same caption rules for slot 3. A type outside 1 to 4 would match no case.
            switch(Type[3]) {
             case 1:
             case 3:
             case 4:
               buttSet3.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc3.Text = "Inc";
               buttDec3.Text = "Dec";
               devPwm3.Text = "0%";
               devPam3.Text = "0 mA";
               if (Type[3] == 1) {
                 devRpm3.Text = "0 RPM";
                 devRev3.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[3] == 3) {
                   devRpm3.Text = "No Use";
                   devRev3.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm3.Text = "0 RPM";
                   devRev3.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet3.Text = "Set R";
               buttInc3.Text = "Set G";
               buttDec3.Text = "Set B";
               devPwm3.Text = "R 0%";
               devRpm3.Text = "G 0%";
               devPam3.Text = "B 0%";
               devRev3.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam3.Text="CANT CONCT";
  }
  /// <summary>
  /// Only a slot 3 that was linked is reset.
  /// </summary>
  private void buttUnl3_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(3)) device_Unlink3();
  }
  /// <summary>
  /// Unlink view for slot 3; record mode keeps the value buttons enabled for recording.
  /// </summary>
  private void device_Unlink3() {
        devNam3.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr3.BackColor = Color.White;
        buttLnk3.Enabled = true;
        buttUnl3.Enabled = false;
        if (memMode==false) {
            buttSet3.Enabled = false;
            buttInc3.Enabled = false;
            buttDec3.Enabled = false;
            devRev3.Checked = false;                    //  'Reverse Off
        }
        buttStp3.Enabled = false;
        devRev3.Enabled = false;                    //  'Reverse OFF
        clear_Disp3();
  }
  private void buttSet3_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule as slot 2, with '3' as the slot digit. Past 256 rows the click is
        // dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '3';
            cmdList[topPtr,  1] = 'S';
            if (devRev3.Checked==true) cmdList[topPtr,  2] = (char)(numPwm3.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm3.Value;
            cmdList[topPtr,  3] = (char)numSat3.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // Normal mode sends through device_Set with a rounded byte value, plus 128 for
            // reverse.
            if (devRev3.Checked) device_Set(3,Convert.ToByte(numPwm3.Value+128),Convert.ToByte(numSat3.Value));
            else device_Set(3,Convert.ToByte(numPwm3.Value),Convert.ToByte(numSat3.Value));
            devRev3.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 3: an 'I' row in record mode, or device_Inc, which caps devDuty1 at 100 for
  /// non-RGB types.
  /// </summary>
  private void buttInc3_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '3';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc3.Value;
            cmdList[topPtr,  3] = (char)numIat3.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(3,Convert.ToByte(numInc3.Value),Convert.ToByte(numIat3.Value));
        }
  }
  /// <summary>
  /// Dec for slot 3: a 'D' row in record mode, or device_Dec, which floors devDuty1 at 0 for
  /// non-RGB types.
  /// </summary>
  private void buttDec3_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '3';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec3.Value;
            cmdList[topPtr,  3] = (char)numDat3.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(3,Convert.ToByte(numDec3.Value),Convert.ToByte(numDat3.Value));
            //  ClearしたdevPwm3などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[3] != 2 && Type[3] != 3 && devDuty1[3] < minDuty[3]) clear_Disp3();
        }
  }
  /// <summary>
  /// Stop for slot 3 is not recorded; it queues code 4 and clears the display.
  /// </summary>
  private void buttStp3_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(3);
            if (Type[3] == 1) devRev3.Enabled = true;
            clear_Disp3();
  }
  /// <summary>
  /// Reset of slot 4's captions and readings by Type[4].
  /// </summary>
  private void clear_Disp4() {
        if (Type[4] == 2) { devPwm4.Text = "R 0%"; devRpm4.Text = "G 0%"; devPam4.Text = "B 0%"; }
        else { devPwm4.Text = "0%"; devRpm4.Text = (Type[4] == 3) ? "No Use" : "0 RPM"; devPam4.Text = "0 mA"; }
        devPwmi[4] = 0; devRpmi[4] = 0; devPami[4] = 0;
  }
  private void buttLnk4_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link4();
  }
  /// <summary>
  /// Links slot 4 from devAdr4 and marks the box lime on success.
  /// </summary>
  private void device_Link4() {
        devNam4.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr4.Text.Contains(".")) Type[4] = device_Link(4,devAdr4.Text);  // Linkを１回だけにする処理
        if (Type[4] != 0) {                   //  Linked
            devNam4.Text = devName[Type[4]];
            devAdr4.BackColor = Color.Lime;
            buttLnk4.Enabled = false;
            buttUnl4.Enabled = true;
            buttSet4.Enabled = true;
            buttInc4.Enabled = true;
            buttDec4.Enabled = true;
            buttStp4.Enabled = true;
            // Caption selection for slot 4 by the returned type.
            switch(Type[4]) {
             case 1:
             case 3:
             case 4:
               buttSet4.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc4.Text = "Inc";
               buttDec4.Text = "Dec";
               devPwm4.Text = "0%";
               devPam4.Text = "0 mA";
               if (Type[4] == 1) {
                 devRpm4.Text = "0 RPM";
                 devRev4.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[4] == 3) {
                   devRpm4.Text = "No Use";
                   devRev4.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm4.Text = "0 RPM";
                   devRev4.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet4.Text = "Set R";
               buttInc4.Text = "Set G";
               buttDec4.Text = "Set B";
               devPwm4.Text = "R 0%";
               devRpm4.Text = "G 0%";
               devPam4.Text = "B 0%";
               devRev4.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam4.Text="CANT CONCT";
  }
  /// <summary>
  /// Resets slot 4 only if device_Unlink(4) closed its socket.
  /// </summary>
  private void buttUnl4_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(4)) device_Unlink4();
  }
  /// <summary>
  /// Unlink view for slot 4, keeping recording possible in record mode.
  /// </summary>
  private void device_Unlink4() {
        devNam4.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr4.BackColor = Color.White;
        buttLnk4.Enabled = true;
        buttUnl4.Enabled = false;
        if (memMode==false) {
            buttSet4.Enabled = false;
            buttInc4.Enabled = false;
            buttDec4.Enabled = false;
            devRev4.Checked = false;                    //  'Reverse Off
        }
        buttStp4.Enabled = false;
        devRev4.Enabled = false;                    //  'Reverse OFF
        clear_Disp4();
  }
  /// <summary>
  /// Set for slot 4; the reversed value is stored as value plus 128 in both modes.
  /// </summary>
  private void buttSet4_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '4'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '4';
            cmdList[topPtr,  1] = 'S';
            if (devRev4.Checked==true) cmdList[topPtr,  2] = (char)(numPwm4.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm4.Value;
            cmdList[topPtr,  3] = (char)numSat4.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // Convert.ToByte rounds and range-checks the value before device_Set.
            if (devRev4.Checked) device_Set(4,Convert.ToByte(numPwm4.Value+128),Convert.ToByte(numSat4.Value));
            else device_Set(4,Convert.ToByte(numPwm4.Value),Convert.ToByte(numSat4.Value));
            devRev4.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 4, recording the step from numInc4 or sending it through device_Inc.
  /// </summary>
  private void buttInc4_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '4';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc4.Value;
            cmdList[topPtr,  3] = (char)numIat4.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(4,Convert.ToByte(numInc4.Value),Convert.ToByte(numIat4.Value));
        }
  }
  /// <summary>
  /// Dec for slot 4, recording the step from numDec4 or sending it through device_Dec.
  /// </summary>
  private void buttDec4_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '4';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec4.Value;
            cmdList[topPtr,  3] = (char)numDat4.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(4,Convert.ToByte(numDec4.Value),Convert.ToByte(numDat4.Value));
            //  ClearしたdevPwm4などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[4] != 2 && Type[4] != 3 && devDuty1[4] < minDuty[4]) clear_Disp4();
        }
  }
  /// <summary>
  /// Stop for slot 4 sends in either mode.
  /// </summary>
  private void buttStp4_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(4);
            if (Type[4] == 1) devRev4.Enabled = true;
            clear_Disp4();
  }
  /// <summary>
  /// Reset of slot 5's labels and readings.
  /// </summary>
  private void clear_Disp5() {
        if (Type[5] == 2) { devPwm5.Text = "R 0%"; devRpm5.Text = "G 0%"; devPam5.Text = "B 0%"; }
        else { devPwm5.Text = "0%"; devRpm5.Text = (Type[5] == 3) ? "No Use" : "0 RPM"; devPam5.Text = "0 mA"; }
        devPwmi[5] = 0; devRpmi[5] = 0; devPami[5] = 0;
  }
  private void buttLnk5_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link5();
  }
  /// <summary>
  /// Links slot 5 from devAdr5, using the same dot check and type switch.
  /// </summary>
  private void device_Link5() {
        devNam5.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr5.Text.Contains(".")) Type[5] = device_Link(5,devAdr5.Text);  // Linkを１回だけにする処理
        if (Type[5] != 0) {                   //  Linked
            devNam5.Text = devName[Type[5]];
            devAdr5.BackColor = Color.Lime;
            buttLnk5.Enabled = false;
            buttUnl5.Enabled = true;
            buttSet5.Enabled = true;
            buttInc5.Enabled = true;
            buttDec5.Enabled = true;
            buttStp5.Enabled = true;
            // Caption rules for slot 5, matching the other slots.
            switch(Type[5]) {
             case 1:
             case 3:
             case 4:
               buttSet5.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc5.Text = "Inc";
               buttDec5.Text = "Dec";
               devPwm5.Text = "0%";
               devPam5.Text = "0 mA";
               if (Type[5] == 1) {
                 devRpm5.Text = "0 RPM";
                 devRev5.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[5] == 3) {
                   devRpm5.Text = "No Use";
                   devRev5.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm5.Text = "0 RPM";
                   devRev5.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet5.Text = "Set R";
               buttInc5.Text = "Set G";
               buttDec5.Text = "Set B";
               devPwm5.Text = "R 0%";
               devRpm5.Text = "G 0%";
               devPam5.Text = "B 0%";
               devRev5.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam5.Text="CANT CONCT";
  }
  /// <summary>
  /// Resets slot 5 only if it was linked.
  /// </summary>
  private void buttUnl5_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(5)) device_Unlink5();
  }
  /// <summary>
  /// Unlink view for slot 5; record mode keeps Set, Inc and Dec enabled.
  /// </summary>
  private void device_Unlink5() {
        devNam5.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr5.BackColor = Color.White;
        buttLnk5.Enabled = true;
        buttUnl5.Enabled = false;
        if (memMode==false) {
            buttSet5.Enabled = false;
            buttInc5.Enabled = false;
            buttDec5.Enabled = false;
            devRev5.Checked = false;                    //  'Reverse Off
        }
        buttStp5.Enabled = false;
        devRev5.Enabled = false;                    //  'Reverse OFF
        clear_Disp5();
  }
  /// <summary>
  /// Set for slot 5 from numPwm5, numSat5 and devRev5.
  /// </summary>
  private void buttSet5_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '5'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '5';
            cmdList[topPtr,  1] = 'S';
            if (devRev5.Checked==true) cmdList[topPtr,  2] = (char)(numPwm5.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm5.Value;
            cmdList[topPtr,  3] = (char)numSat5.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            if (devRev5.Checked) device_Set(5,Convert.ToByte(numPwm5.Value+128),Convert.ToByte(numSat5.Value));
            else device_Set(5,Convert.ToByte(numPwm5.Value),Convert.ToByte(numSat5.Value));
            // Direction locked until Stop on a type 1 device.
            devRev5.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 5 from numInc5 and numIat5.
  /// </summary>
  private void buttInc5_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '5';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc5.Value;
            cmdList[topPtr,  3] = (char)numIat5.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(5,Convert.ToByte(numInc5.Value),Convert.ToByte(numIat5.Value));
        }
  }
  /// <summary>
  /// Dec for slot 5 from numDec5 and numDat5.
  /// </summary>
  private void buttDec5_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '5';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec5.Value;
            cmdList[topPtr,  3] = (char)numDat5.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(5,Convert.ToByte(numDec5.Value),Convert.ToByte(numDat5.Value));
            //  ClearしたdevPwm5などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[5] != 2 && Type[5] != 3 && devDuty1[5] < minDuty[5]) clear_Disp5();
        }
  }
  /// <summary>
  /// Stop for slot 5 queues code 4 and resets the display.
  /// </summary>
  private void buttStp5_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(5);
            if (Type[5] == 1) devRev5.Enabled = true;
            clear_Disp5();
  }
  /// <summary>
  /// Reset of slot 6's labels and readings.
  /// </summary>
  private void clear_Disp6() {
        if (Type[6] == 2) { devPwm6.Text = "R 0%"; devRpm6.Text = "G 0%"; devPam6.Text = "B 0%"; }
        else { devPwm6.Text = "0%"; devRpm6.Text = (Type[6] == 3) ? "No Use" : "0 RPM"; devPam6.Text = "0 mA"; }
        devPwmi[6] = 0; devRpmi[6] = 0; devPami[6] = 0;
  }
  private void buttLnk6_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link6();
  }
  /// <summary>
  /// Links slot 6 from devAdr6.
  /// </summary>
  private void device_Link6() {
        devNam6.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr6.Text.Contains(".")) Type[6] = device_Link(6,devAdr6.Text);  // Linkを１回だけにする処理
        if (Type[6] != 0) {                   //  Linked
            devNam6.Text = devName[Type[6]];
            devAdr6.BackColor = Color.Lime;
            buttLnk6.Enabled = false;
            buttUnl6.Enabled = true;
            buttSet6.Enabled = true;
            buttInc6.Enabled = true;
            buttDec6.Enabled = true;
            buttStp6.Enabled = true;
            // Caption rules for slot 6 by the returned type.
            switch(Type[6]) {
             case 1:
             case 3:
             case 4:
               buttSet6.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc6.Text = "Inc";
               buttDec6.Text = "Dec";
               devPwm6.Text = "0%";
               devPam6.Text = "0 mA";
               if (Type[6] == 1) {
                 devRpm6.Text = "0 RPM";
                 devRev6.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[6] == 3) {
                   devRpm6.Text = "No Use";
                   devRev6.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm6.Text = "0 RPM";
                   devRev6.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet6.Text = "Set R";
               buttInc6.Text = "Set G";
               buttDec6.Text = "Set B";
               devPwm6.Text = "R 0%";
               devRpm6.Text = "G 0%";
               devPam6.Text = "B 0%";
               devRev6.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam6.Text="CANT CONCT";
  }
  /// <summary>
  /// Resets slot 6 only after a real unlink.
  /// </summary>
  private void buttUnl6_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(6)) device_Unlink6();
  }
  /// <summary>
  /// Unlink view for slot 6, with recording still possible in record mode.
  /// </summary>
  private void device_Unlink6() {
        devNam6.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr6.BackColor = Color.White;
        buttLnk6.Enabled = true;
        buttUnl6.Enabled = false;
        if (memMode==false) {
            buttSet6.Enabled = false;
            buttInc6.Enabled = false;
            buttDec6.Enabled = false;
            devRev6.Checked = false;                    //  'Reverse Off
        }
        buttStp6.Enabled = false;
        devRev6.Enabled = false;                    //  'Reverse OFF
        clear_Disp6();
  }
  /// <summary>
  /// Set for slot 6; in record mode the value and time are cast to char, which drops any fraction.
  /// </summary>
  private void buttSet6_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '6'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '6';
            cmdList[topPtr,  1] = 'S';
            if (devRev6.Checked==true) cmdList[topPtr,  2] = (char)(numPwm6.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm6.Value;
            cmdList[topPtr,  3] = (char)numSat6.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // Normal mode rounds with Convert.ToByte and sends through device_Set.
            if (devRev6.Checked) device_Set(6,Convert.ToByte(numPwm6.Value+128),Convert.ToByte(numSat6.Value));
            else device_Set(6,Convert.ToByte(numPwm6.Value),Convert.ToByte(numSat6.Value));
            devRev6.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 6 from numInc6 and numIat6.
  /// </summary>
  private void buttInc6_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '6';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc6.Value;
            cmdList[topPtr,  3] = (char)numIat6.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(6,Convert.ToByte(numInc6.Value),Convert.ToByte(numIat6.Value));
        }
  }
  /// <summary>
  /// Dec for slot 6 from numDec6 and numDat6.
  /// </summary>
  private void buttDec6_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '6';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec6.Value;
            cmdList[topPtr,  3] = (char)numDat6.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(6,Convert.ToByte(numDec6.Value),Convert.ToByte(numDat6.Value));
            //  ClearしたdevPwm6などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[6] != 2 && Type[6] != 3 && devDuty1[6] < minDuty[6]) clear_Disp6();
        }
  }
  /// <summary>
  /// Stop for slot 6 sends in either mode.
  /// </summary>
  private void buttStp6_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(6);
            if (Type[6] == 1) devRev6.Enabled = true;
            clear_Disp6();
  }
  /// <summary>
  /// Reset of slot 7's labels and readings.
  /// </summary>
  private void clear_Disp7() {
        if (Type[7] == 2) { devPwm7.Text = "R 0%"; devRpm7.Text = "G 0%"; devPam7.Text = "B 0%"; }
        else { devPwm7.Text = "0%"; devRpm7.Text = (Type[7] == 3) ? "No Use" : "0 RPM"; devPam7.Text = "0 mA"; }
        devPwmi[7] = 0; devRpmi[7] = 0; devPami[7] = 0;
  }
  private void buttLnk7_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link7();
  }
  /// <summary>
  /// Links slot 7 from devAdr7.
  /// </summary>
  private void device_Link7() {
        devNam7.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr7.Text.Contains(".")) Type[7] = device_Link(7,devAdr7.Text);  // Linkを１回だけにする処理
        if (Type[7] != 0) {                   //  Linked
            devNam7.Text = devName[Type[7]];
            devAdr7.BackColor = Color.Lime;
            buttLnk7.Enabled = false;
            buttUnl7.Enabled = true;
            buttSet7.Enabled = true;
            buttInc7.Enabled = true;
            buttDec7.Enabled = true;
            buttStp7.Enabled = true;
            // Caption rules for slot 7.
            switch(Type[7]) {
             case 1:
             case 3:
             case 4:
               buttSet7.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc7.Text = "Inc";
               buttDec7.Text = "Dec";
               devPwm7.Text = "0%";
               devPam7.Text = "0 mA";
               if (Type[7] == 1) {
                 devRpm7.Text = "0 RPM";
                 devRev7.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[7] == 3) {
                   devRpm7.Text = "No Use";
                   devRev7.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm7.Text = "0 RPM";
                   devRev7.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet7.Text = "Set R";
               buttInc7.Text = "Set G";
               buttDec7.Text = "Set B";
               devPwm7.Text = "R 0%";
               devRpm7.Text = "G 0%";
               devPam7.Text = "B 0%";
               devRev7.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam7.Text="CANT CONCT";
  }
  /// <summary>
  /// Resets slot 7 only after a real unlink.
  /// </summary>
  private void buttUnl7_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(7)) device_Unlink7();
  }
  /// <summary>
  /// Unlink view for slot 7.
  /// </summary>
  private void device_Unlink7() {
        devNam7.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr7.BackColor = Color.White;
        buttLnk7.Enabled = true;
        buttUnl7.Enabled = false;
        if (memMode==false) {
            buttSet7.Enabled = false;
            buttInc7.Enabled = false;
            buttDec7.Enabled = false;
            devRev7.Checked = false;                    //  'Reverse Off
        }
        buttStp7.Enabled = false;
        devRev7.Enabled = false;                    //  'Reverse OFF
        clear_Disp7();
  }
  /// <summary>
  /// Set for slot 7 from numPwm7, numSat7 and devRev7.
  /// </summary>
  private void buttSet7_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '7'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '7';
            cmdList[topPtr,  1] = 'S';
            if (devRev7.Checked==true) cmdList[topPtr,  2] = (char)(numPwm7.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm7.Value;
            cmdList[topPtr,  3] = (char)numSat7.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            if (devRev7.Checked) device_Set(7,Convert.ToByte(numPwm7.Value+128),Convert.ToByte(numSat7.Value));
            else device_Set(7,Convert.ToByte(numPwm7.Value),Convert.ToByte(numSat7.Value));
            devRev7.Enabled = false;
        }
  }
  /// <summary>
  /// Inc for slot 7 from numInc7 and numIat7.
  /// </summary>
  private void buttInc7_Click(object sender, EventArgs e) {  //  ３７．６６ ［増加］０５
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '7';
            cmdList[topPtr,  1] = 'I';
            cmdList[topPtr,  2] = (char)numInc7.Value;
            cmdList[topPtr,  3] = (char)numIat7.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Inc(7,Convert.ToByte(numInc7.Value),Convert.ToByte(numIat7.Value));
        }
  }
  /// <summary>
  /// Dec for slot 7 from numDec7 and numDat7.
  /// </summary>
  private void buttDec7_Click(object sender, EventArgs e) {  //  ３２．７０ ［減少］０６
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '7';
            cmdList[topPtr,  1] = 'D';
            cmdList[topPtr,  2] = (char)numDec7.Value;
            cmdList[topPtr,  3] = (char)numDat7.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            device_Dec(7,Convert.ToByte(numDec7.Value),Convert.ToByte(numDat7.Value));
            //  ClearしたdevPwm7などを　Finger_Lupeで/100と*100を行っていたために
            //  0が　1になり、設定0%のつもりが1%になった。0になった時の処理が必要だろう。
            //  なので、onTimer prosessでもProScが使われているが、それと同じ方法を取る
            if (Type[7] != 2 && Type[7] != 3 && devDuty1[7] < minDuty[7]) clear_Disp7();
        }
  }
  /// <summary>
  /// Stop for slot 7 queues code 4 and resets the display.
  /// </summary>
  private void buttStp7_Click(object sender, EventArgs e) {  //  ２６．６６ ［ｽﾄｯﾌﾟ］０７
            device_Stp(7);
            if (Type[7] == 1) devRev7.Enabled = true;
            clear_Disp7();
  }
  /// <summary>
  /// Reset of slot 8's labels and readings.
  /// </summary>
  private void clear_Disp8() {
        if (Type[8] == 2) { devPwm8.Text = "R 0%"; devRpm8.Text = "G 0%"; devPam8.Text = "B 0%"; }
        else { devPwm8.Text = "0%"; devRpm8.Text = (Type[8] == 3) ? "No Use" : "0 RPM"; devPam8.Text = "0 mA"; }
        devPwmi[8] = 0; devRpmi[8] = 0; devPami[8] = 0;
  }
  private void buttLnk8_Click(object sender, EventArgs e) {  //  ５ｃ．３２ ［接続］０２
        device_Link8();
  }
  /// <summary>
  /// Links slot 8 from devAdr8, using the same dot check.
  /// </summary>
  private void device_Link8() {
        devNam8.Text="          ";  // Fix LabelのBorderStyleは認めよう
        if (devAdr8.Text.Contains(".")) Type[8] = device_Link(8,devAdr8.Text);  // Linkを１回だけにする処理
        if (Type[8] != 0) {                   //  Linked
            devNam8.Text = devName[Type[8]];
            devAdr8.BackColor = Color.Lime;
            buttLnk8.Enabled = false;
            buttUnl8.Enabled = true;
            buttSet8.Enabled = true;
            buttInc8.Enabled = true;
            buttDec8.Enabled = true;
            buttStp8.Enabled = true;
            // Caption rules for slot 8.
            switch(Type[8]) {
             case 1:
             case 3:
             case 4:
               buttSet8.Text = "Set to";                   //  'Caption よりSize[width]決定
               buttInc8.Text = "Inc";
               buttDec8.Text = "Dec";
               devPwm8.Text = "0%";
               devPam8.Text = "0 mA";
               if (Type[8] == 1) {
                 devRpm8.Text = "0 RPM";
                 devRev8.Enabled = true;   //  Reverse ON
               } else {
                 if (Type[8] == 3) {
                   devRpm8.Text = "No Use";
                   devRev8.Enabled = false;  //  Reverse OFF
                 } else {
                   devRpm8.Text = "0 RPM";
                   devRev8.Enabled = false;  //  Reverse OFF
                 }
               }
               break;
             case 2:
               buttSet8.Text = "Set R";
               buttInc8.Text = "Set G";
               buttDec8.Text = "Set B";
               devPwm8.Text = "R 0%";
               devRpm8.Text = "G 0%";
               devPam8.Text = "B 0%";
               devRev8.Enabled = false;  //  Reverse OFF
               break;
            }
        } else devNam8.Text="CANT CONCT";
  }
  /// <summary>
  /// Resets slot 8 only after a real unlink.
  /// </summary>
  private void buttUnl8_Click(object sender, EventArgs e) {  //  ７ｃ．４０ ［解放］０２
        if (device_Unlink(8)) device_Unlink8();
  }
  /// <summary>
  /// Unlink view for slot 8; record mode keeps the value buttons enabled.
  /// </summary>
  private void device_Unlink8() {
        devNam8.Text="          ";  // Fix LabelのBorderStyleは認めよう
        devAdr8.BackColor = Color.White;
        buttLnk8.Enabled = true;
        buttUnl8.Enabled = false;
        if (memMode==false) {
            buttSet8.Enabled = false;
            buttInc8.Enabled = false;
            buttDec8.Enabled = false;
            devRev8.Checked = false;                    //  'Reverse Off
        }
        buttStp8.Enabled = false;
        devRev8.Enabled = false;                    //  'Reverse OFF
        clear_Disp8();
  }
  /// <summary>
  /// Set for slot 8, recorded with digit '8' or sent through device_Set.
  /// </summary>
  private void buttSet8_Click(object sender, EventArgs e) {  //  ２ｆ．１８ ［設定］０２
        // Same recording rule, slot digit '8'. Past 256 rows the click is dropped.
        if (memMode==true && topPtr<256) {
            cmdList[topPtr,  0] = '8';
            cmdList[topPtr,  1] = 'S';
            if (devRev8.Checked==true) cmdList[topPtr,  2] = (char)(numPwm8.Value+128);
            else cmdList[topPtr,  2] = (char)numPwm8.Value;
            cmdList[topPtr,  3] = (char)numSat8.Value;
            topPtr++; cmdMem.Text = Convert.ToString(topPtr);
        }else if (memMode==false) {
            // With Reverse checked the byte is the value plus 128. For example, 30 becomes 158,
            // and devDuty1[8] stores 30.
            if (devRev8.Checked) device_Set(8,Convert.ToByte(numPwm8.Value+128),Convert.ToByte(numSat8.Value));
            else device_Set(8,Convert.ToByte(numPwm8.Value),Convert.ToByte(numSat8.Value));
            devRev8.Enabled = false;
        }
  }
 }
}
