/*
 * Runs a two-window script prompter: a small control window takes the keys, and a second,
 * maximized window shows the script as 3D text meshes drawn with Managed Direct3D. A file chosen
 * with O is read and split into rows of at most 20 characters, with eight leading placeholder rows
 * and an end marker. The rows are then copied into left, centered and right-aligned arrays. Nine
 * slots, each a world matrix, a mesh and a row index, move vertically; a slot that leaves the top
 * or bottom wraps to the other edge and is given the next or an earlier row. A timer invalidates
 * the form, so each paint first moves the slots and then draws them from one device into both
 * windows, with the prompt view optionally mirrored. A volume-serial check at startup decides
 * whether demo rows are woven into the parsed script.
 */
using System;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;
using System.Management;

namespace DirectPrompt
{
     public class DPFORM : System.Windows.Forms.Form
    {
        private const string BigText = "Taldano is proud to introduce one of the smallest, and simplest prompting applets written with DirectX support for flicker-free smooth scrolling!";
        
        /// <summary>
        /// Horizontal alignment chosen by the L, C and R keys: -1 left, 0 centered, 1 right. The
        /// rows actually drawn come from whichever aligned array textLine points to, not from this
        /// value.
        /// </summary>
        private float alignment = -1.0f;
        /// <summary>
        /// While this is 1, Render sets the control window TopMost on every frame. H toggles it,
        /// and the O key clears it for as long as the file dialog is open.
        /// </summary>
        int ontop = 1;
        System.Drawing.Font currentFont;
        /// <summary>
        /// License result set by validate: 1 when the key file matches this machine, 0 otherwise.
        /// parseString inserts demo rows only when it is 0.
        /// </summary>
        int valid = 0;
        /// <summary>
        /// Page index for the Z and X jumps. Page n shows rows 8n through 8n + 8.
        /// </summary>
        int scrollVal = 1;
        /// <summary>
        /// Row gap used by downward scrolling: a slot that wraps to the top gets the row this many
        /// above currentLine, so the nine slots cover rows currentLine - 8 to currentLine.
        /// </summary>
        int offset = 8;
        OpenFileDialog fileDialog;
        /// <summary>
        /// Parsed rows, each 20 characters at most, with the first eight being placeholders. Once
        /// L, C or R is pressed, this field refers to one of the three aligned copies below, and
        /// every slot reload reads from it.
        /// </summary>
        private string[] textLine;
        /// <summary>
        /// These three arrays are the left, centered and right-aligned copies of the parsed rows.
        /// Each is sized endline + 1000 and indexed by the same row numbers as textLine.
        /// </summary>
        private string[] textLineL;
        private string[] textLineC;
        private string[] textLineR;
        /// <summary>
        /// Index of the end-marker row. This equals the number of placeholder, text and demo rows
        /// before it, and the window title shows this number.
        /// </summary>
        private int line;
        private string theFileName;
        static System.Windows.Forms.Form dpscreen2;
        static System.Windows.Forms.Form dpscreen3;
        Microsoft.DirectX.Direct3D.SwapChain view1Swap;
        Microsoft.DirectX.Direct3D.SwapChain view2Swap;
        Microsoft.DirectX.Direct3D.SwapChain view3Swap;
        Microsoft.DirectX.Direct3D.Surface view1Surface;
        Microsoft.DirectX.Direct3D.Surface view2Surface;
        Microsoft.DirectX.Direct3D.Surface view3Surface;
        System.Windows.Forms.Form screen2;
        System.Windows.Forms.Form screen3;
        /// <summary>
        /// Set to line + 4. Upward scrolling stops once currentLine reaches it, and X allows a new
        /// page only while scrollVal + 1 &lt; endline / 8.
        /// </summary>
        int endline;
        Form2 helpWindow = new Form2();
        System.Windows.Forms.Timer frameTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Space flips this between 1 and -1. At -1 scrolling is paused, and toggleDirection holds
        /// the direction to resume with.
        /// </summary>
        int toggle = 1;
        int toggleDirection = -1;
        /// <summary>
        /// Set to 1 by Open. Until then, the alignment, speed, direction, page, flip and invert
        /// keys do nothing.
        /// </summary>
        int loaded = 0;
        /// <summary>
        /// Scroll direction read by updateScene: 0 moves the rows up, 1 moves them down, and -1
        /// (the start value) holds them still.
        /// </summary>
        int direction = -1;
        string fileText;
        Material textMaterial;
        /// <summary>
        /// World matrices for the nine text slots. Only the translation row (M41, M42, M43) is
        /// written. M42 is the slot's height, which runs from -4.5 at the bottom to 4.5 at the top.
        /// </summary>
        Microsoft.DirectX.Matrix object0 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object1 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object2 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object3 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object4 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object5 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object6 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object7 = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix object8 = Microsoft.DirectX.Matrix.Identity;
        /// <summary>
        /// Position of the triangle marker. Render writes it before each draw of the marker.
        /// </summary>
        Microsoft.DirectX.Matrix objectTriangle = Microsoft.DirectX.Matrix.Identity;
        Microsoft.DirectX.Matrix objectbackground = Microsoft.DirectX.Matrix.Identity;
        /// <summary>
        /// Text meshes for the nine slots, rebuilt whenever a slot gets a new row. Render skips any
        /// slot that is null.
        /// </summary>
        Mesh mesh3DText0 = null;
        Mesh mesh3DText1 = null;
        Mesh mesh3DText2 = null;
        Mesh mesh3DText3 = null;
        Mesh mesh3DText4 = null;
        Mesh mesh3DText5 = null;
        Mesh mesh3DText6 = null;
        Mesh mesh3DText7 = null;
        Mesh mesh3DText8 = null;
        Mesh triangle = null;
        
        Color backColor;
        /// <summary>
        /// Colour scheme: 1 is light text on black, -1 is dark text on white.
        /// </summary>
        int invert = 1;
        /// <summary>
        /// Prompt view mode: -1 normal, 1 mirrored. Only the second window's view and the title
        /// change with it.
        /// </summary>
        int flip = -1;
             
        Device d3dDevice;
        /// <summary>
        /// Scroll speed in world units per frame, added to or subtracted from each slot's height in
        /// updateScene. It starts at 0, so nothing moves until Right is pressed.
        /// </summary>
        float scroll;
        /// <summary>
        /// Row index shown by each slot. alignText reads these to rebuild the same rows from
        /// another aligned array.
        /// </summary>
        private int line0;
        private int line1;
        private int line2;
        private int line3;
        private int line4;
        private int line5;
        private int line6;
        private int line7;
        private int line8;
        /// <summary>
        /// Row most recently given to a slot. Upward scrolling increments it and then loads that
        /// row; downward scrolling decrements it and loads the row offset above it.
        /// </summary>
        private int currentLine;

        /// <summary>
        /// Sets up the window and runs the license check. Because validate runs here, valid is
        /// known before any file is parsed.
        /// </summary>
        public DPFORM()
        {
            this.Text = "Direct Prompt | f1 = help";                                   
            // With Opaque and AllPaintingInWmPaint, all drawing is left to OnPaint, where Direct3D
            // clears and fills the window on every frame.
            SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);          
            MaximizeBox = false;
            MinimizeBox = false;
            this.Move += new System.EventHandler(this.DPFORM_Move);                     
            validate();
        }
        /// <summary>
        /// Keeps the help window docked to the right edge of the control window with the same top and
        /// height. Every move also shows it again.
        /// </summary>
        private void DPFORM_Move(object sender, System.EventArgs e)
        {
            helpWindow.Visible = true;
            helpWindow.TopMost = true;
            helpWindow.Top = this.Top;
            helpWindow.Height = this.Height;
            helpWindow.Left = (this.Location.X + this.Width);
        }
        /// <summary>
        /// Asks the default adapter for hardware device caps. Returns 0 if they can be read, or
        /// shows an error and returns 1 if they cannot. Main starts nothing unless it gets 0.
        /// </summary>
        public int dxtest()
        {
            int error = 0;
            {
                try
                {
                    Caps caps = Manager.GetDeviceCaps(Manager.Adapters.Default.Adapter, DeviceType.Hardware);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Error: Your Primary Graphics Card Does Not Support Direct X 3D Acceleration!");
                    error = 1;
                    Console.WriteLine("error4");
                }
            }
            return error;
        }
       /// <summary>
       /// Paint is the render loop. It updates and draws, and frameTimer, started by Init, asks for
       /// the next paint at once. A paint that invalidated itself would starve the other windows,
       /// the file dialog and the timers under Mono's message loop. The Opaque style set in the
       /// constructor stops Windows from erasing the background between frames.
       /// </summary>
       protected override void OnPaint(PaintEventArgs e)
        {
              updateScene();
              Render();
        }


        /// <summary>
        /// Jumps to page scrollVal. The nine slots go back to heights 4.5 down to -3.5 and get rows
        /// 8 * scrollVal through 8 * scrollVal + 8. For scrollVal = 2 the slots show rows 16 to 24,
        /// and currentLine becomes 24, the row in slot 8, so continued upward scrolling loads row
        /// 25 next.
        /// </summary>
        private void scrollUpDown()
        {
            Device device = d3dDevice;
            float maxT = 4.5f;
            object0.M41 = 0.0f;           
            object0.M42 = maxT;
            object0.M43 = 0.0f;
            object1.M41 = 0.0f;
            object1.M42 = maxT - 1.0f;
            object1.M43 = 0.0f;
            object2.M41 = 0.0f;
            object2.M42 = maxT - 2.0f;
            object2.M43 = 0.0f;
            object3.M41 = 0.0f;
            object3.M42 = maxT - 3.0f;
            object3.M43 = 0.0f;
            object4.M41 = 0.0f;
            object4.M42 = maxT - 4.0f;
            object4.M43 = 0.0f;
            object5.M41 = 0.0f;
            object5.M42 = maxT - 5.0f;
            object5.M43 = 0.0f;
            object6.M41 = 0.0f;
            object6.M42 = maxT - 6.0f;
            object6.M43 = 0.0f;
            object7.M41 = 0.0f;
            object7.M42 = maxT - 7.0f;
            object7.M43 = 0.0f;
            object8.M41 = 0.0f;
            object8.M42 = maxT - 8.0f;
            object8.M43 = 0.0f;
            int firstRow = 8 * scrollVal;
            line0 = firstRow;
            line1 = 1 + firstRow;
            line2 = 2 + firstRow;
            line3 = 3 + firstRow;
            line4 = 4 + firstRow;
            line5 = 5 + firstRow;
            line6 = 6 + firstRow;
            line7 = 7 + firstRow;
            line8 = 8 + firstRow;
            currentLine = 8 + (8 * scrollVal);
            // Each slot's old mesh is released before the new one replaces it. TextFromFont builds
            // the row from currentFont with a very small extrusion, so each row is effectively
            // flat.
            releaseMesh(ref mesh3DText0);
            mesh3DText0 = Mesh.TextFromFont(device, currentFont, textLine[line0], 100000, 0.0001f);
            releaseMesh(ref mesh3DText1);
            mesh3DText1 = Mesh.TextFromFont(device, currentFont, textLine[line1], 100000, 0.0001f);
            releaseMesh(ref mesh3DText2);
            mesh3DText2 = Mesh.TextFromFont(device, currentFont, textLine[line2], 100000, 0.0001f);
            releaseMesh(ref mesh3DText3);
            mesh3DText3 = Mesh.TextFromFont(device, currentFont, textLine[line3], 100000, 0.0001f);
            releaseMesh(ref mesh3DText4);
            mesh3DText4 = Mesh.TextFromFont(device, currentFont, textLine[line4], 100000, 0.0001f);
            releaseMesh(ref mesh3DText5);
            mesh3DText5 = Mesh.TextFromFont(device, currentFont, textLine[line5], 100000, 0.0001f);
            releaseMesh(ref mesh3DText6);
            mesh3DText6 = Mesh.TextFromFont(device, currentFont, textLine[line6], 100000, 0.0001f);
            releaseMesh(ref mesh3DText7);
            mesh3DText7 = Mesh.TextFromFont(device, currentFont, textLine[line7], 100000, 0.0001f);
            releaseMesh(ref mesh3DText8);
            mesh3DText8 = Mesh.TextFromFont(device, currentFont, textLine[line8], 100000, 0.0001f);
        }        


        /// <summary>
        /// Turns fileText into display rows. Lines are split on CR and LF with empty entries
        /// dropped, so blank lines disappear. Each line is cut into 20-character pieces plus a
        /// shorter last piece: a 45-character line gives 20, 20 and 5. Eight placeholder rows come
        /// first, and an end marker and 39 placeholder rows come last. The three aligned copies are
        /// built from the result.
        /// </summary>
        private void parseString()
        {
            char[] splitOnThese = new char[2];

            // Rows are stored at index l, which starts after the eight placeholders and only
            // grows.
            textLine = new string[1000000];
            splitOnThese[0] = '\r';
            splitOnThese[1] = '\n';
            string[] lines = fileText.Split(splitOnThese, StringSplitOptions.RemoveEmptyEntries);
            int i, j;
            int l = 0;
            int k = 0;

            // The eight leading "." rows come first. When resetFile loads rows 0 to 8 into the
            // slots from top to bottom, row 8, the first text row, therefore sits in the lowest
            // slot.
            for (k = 0; k < 8; k++)
            {
                textLine[k] = ".";
                l++;
            }            
            int stringLength = 0;
            int divides = 0;
            int remainder = 0;

            for (i = 0; i < lines.Length; i++)
            {
                stringLength = lines[i].Length;
                divides = stringLength / 20;
                remainder = stringLength % 20;
                int k0 = 0;

                for (j = 0; j < divides; j++)
                {
                    textLine[l] = lines[i].Substring(k0, 20);
                    k0 = k0 + 20;
                    l++;
                }
                // A line whose length is an exact multiple of 20 leaves a remainder of 0 and adds
                // no short piece.
                if (remainder > 0)
                {
                    textLine[l] = lines[i].Substring(k0, remainder);
                    l++;
                }
                // If the last piece just added is empty or contains only spaces (up to 23), it is
                // replaced by a long row of spaces ending in a dot. RemoveEmptyEntries keeps lines
                // made only of spaces, so such a line reaches this test as a whole.
                if (textLine[l - 1] == "" || textLine[l - 1] == " " || textLine[l - 1] == "  " || textLine[l - 1] == "   " || textLine[l - 1] == "    " || textLine[l - 1] == "     " || textLine[l - 1] == "      " || textLine[l - 1] == "       " || textLine[l - 1] == "        " || textLine[l - 1] == "         " || textLine[l - 1] == "          " || textLine[l - 1] == "           " || textLine[l - 1] == "            " || textLine[l - 1] == "             " || textLine[l - 1] == "              " || textLine[l - 1] == "               " || textLine[l - 1] == "                " || textLine[l - 1] == "                 " || textLine[l - 1] == "                  " || textLine[l - 1] == "                   " || textLine[l - 1] == "                    " || textLine[l - 1] == "                     " || textLine[l - 1] == "                      " || textLine[l - 1] == "                       ")
                {
                    textLine[l - 1] = "                                                                      .";
                }
                // Without a valid license, six demo rows follow any source line after which the
                // row count l is a multiple of 15. For example, a line that ends at l = 30 is
                // followed by demo rows 30 to 35, and l becomes 36.
                if (valid == 0 && l % 15 == 0)
                {
                    textLine[l] = "  *DEMO DEMO DEMO*  ";
                    l++;
                    textLine[l] = "    Purchase a      ";
                    l++;
                    textLine[l] = "  Serial Number at  ";
                    l++;
                    textLine[l] = "www.prompter.example";
                    l++;
                    textLine[l] = "  for Full Version  ";
                    l++;
                    textLine[l] = "  *DEMO DEMO DEMO*  ";
                    l++;                    
                }
            }

            // line records where the end marker goes. The 39 "." rows after it are what the slots
            // load as the marker scrolls up towards endline.
            line = l;
            textLine[line] = "        ***          ";
            for (k = 1; k < 40; k++)
            {               
              textLine[line +k] = ".";                 
            }
            // Worked stop point: currentLine is the row in the lowest slot, at -4.5. When it
            // reaches line + 4, the marker is four slots higher, at about -0.5, near the middle of
            // the view.
            endline = line + 4;
            // Each aligned array receives endline + 40 entries from textLine, so the marker and
            // the placeholders after it are shared by all three.
            textLineL = new string[endline + 1000];
            textLineC = new string[endline + 1000];
            textLineR = new string[endline + 1000];
            for (k = 0; k < endline + 40; k++)
            {
              textLineL[k] = textLine[k];
              textLineC[k] = textLine[k];
              textLineR[k] = textLine[k];
            }
            // Centering adds half the spare room of a 20-character row on the left, rounded down.
            // A 3-character row gets (20 - 3) / 2 = 8 spaces, 11 characters in all. The
            // 71-character whitespace row computes a width below its length, so PadLeft leaves it
            // unchanged. Only rows before the marker are padded.
            for (k = 0; k < line; k++)
            {
                string s0 = textLine[k];
                textLineC[k] = s0.PadLeft((20 - s0.Length) / 2 + s0.Length);
            }
            // Right alignment pads each row to 20 characters on the left, so a 3-character row
            // gets 17 spaces.
            for (k = 0; k < line; k++)
            {
                string s0 = textLine[k];

                textLineR[k] = s0.PadLeft(20);
            }                            
        }




        /// <summary>
        /// Advances the scroll by one frame. Each slot's height moves by scroll in the current
        /// direction. During upward motion, a slot passing 4.5 wraps to -4.5 with the next row;
        /// during downward motion, a slot passing -4.5 wraps to 4.5 with an earlier row. With
        /// direction -1, neither branch stores the new heights, so the rows stay still.
        /// </summary>
        public void updateScene()
        {



            float t0 = 0.0f;
            float t1 = 0.0f;
            float t2 = 0.0f;
            float t3 = 0.0f;
            float t4 = 0.0f;
            float t5 = 0.0f;
            float t6 = 0.0f;
            float t7 = 0.0f;
            float t8 = 0.0f;
            if (direction == 0)
            {

                t0 = object0.M42 + scroll;
                t1 = object1.M42 + scroll;
                t2 = object2.M42 + scroll;
                t3 = object3.M42 + scroll;
                t4 = object4.M42 + scroll;
                t5 = object5.M42 + scroll;
                t6 = object6.M42 + scroll;
                t7 = object7.M42 + scroll;
                t8 = object8.M42 + scroll;
            }
            else
            {
                t0 = object0.M42 - scroll;
                t1 = object1.M42 - scroll;
                t2 = object2.M42 - scroll;
                t3 = object3.M42 - scroll;
                t4 = object4.M42 - scroll;
                t5 = object5.M42 - scroll;
                t6 = object6.M42 - scroll;
                t7 = object7.M42 - scroll;
                t8 = object8.M42 - scroll;
            }
            Device device = d3dDevice;
            // The slots are one unit apart, and -4.5 to 4.5 spans nine units, so a wrapped slot
            // lands about one unit below the lowest one. Example: after resetFile, slot 0 sits at
            // 4.5, so the first upward frame pushes it past 4.5, currentLine goes from 8 to 9, and
            // slot 0 shows row 9 at -4.5.
            if (direction == 0 && currentLine < endline)
            {                
                if (t0 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line0 = currentLine;
                        releaseMesh(ref mesh3DText0);
                        mesh3DText0 = Mesh.TextFromFont(device, currentFont, textLine[line0], 100000, 0.0001f);
                        t0 = -4.5f;
                    }
                }
                if (t1 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line1 = currentLine;
                        releaseMesh(ref mesh3DText1);
                        mesh3DText1 = Mesh.TextFromFont(device, currentFont, textLine[line1], 100000, 0.0001f);
                        t1 = -4.5f;
                    }
                }
                if (t2 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line2 = currentLine;
                        releaseMesh(ref mesh3DText2);
                        mesh3DText2 = Mesh.TextFromFont(device, currentFont, textLine[line2], 100000, 0.0001f);
                        t2 = -4.5f;
                    }
                }
                if (t3 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line3 = currentLine;
                        releaseMesh(ref mesh3DText3);
                        mesh3DText3 = Mesh.TextFromFont(device, currentFont, textLine[line3], 100000, 0.0001f);
                        t3 = -4.5f;
                    }
                }
                if (t4 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line4 = currentLine;
                        releaseMesh(ref mesh3DText4);
                        mesh3DText4 = Mesh.TextFromFont(device, currentFont, textLine[line4], 100000, 0.0001f);
                        t4 = -4.5f;
                    }
                }
                if (t5 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line5 = currentLine;
                        releaseMesh(ref mesh3DText5);
                        mesh3DText5 = Mesh.TextFromFont(device, currentFont, textLine[line5], 100000, 0.0001f);
                        t5 = -4.5f;
                    }
                }
                if (t6 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line6 = currentLine;
                        releaseMesh(ref mesh3DText6);
                        mesh3DText6 = Mesh.TextFromFont(device, currentFont, textLine[line6], 100000, 0.0001f);
                        t6 = -4.5f;
                    }
                }
                if (t7 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line7 = currentLine;
                        releaseMesh(ref mesh3DText7);
                        mesh3DText7 = Mesh.TextFromFont(device, currentFont, textLine[line7], 100000, 0.0001f);
                        t7 = -4.5f;
                    }
                }
                if (t8 >= 4.5)
                {
                    currentLine = currentLine + 1;
                    if (currentLine >= 0)
                    {
                        line8 = currentLine;
                        releaseMesh(ref mesh3DText8);
                        mesh3DText8 = Mesh.TextFromFont(device, currentFont, textLine[line8], 100000, 0.0001f);
                        t8 = -4.5f;
                    }
                }
                // The new heights are stored only inside this branch, so once currentLine reaches
                // endline the rows freeze even though direction stays 0.
                object0.M41 = 0.0f;
                object0.M42 = t0;
                object0.M43 = 0.0f;
                object1.M41 = 0.0f;
                object1.M42 = t1;
                object1.M43 = 0.0f;
                object2.M41 = 0.0f;
                object2.M42 = t2;
                object2.M43 = 0.0f;
                object3.M41 = 0.0f;
                object3.M42 = t3;
                object3.M43 = 0.0f;
                object4.M41 = 0.0f;
                object4.M42 = t4;
                object4.M43 = 0.0f;
                object5.M41 = 0.0f;
                object5.M42 = t5;
                object5.M43 = 0.0f;
                object6.M41 = 0.0f;
                object6.M42 = t6;
                object6.M43 = 0.0f;
                object7.M41 = 0.0f;
                object7.M42 = t7;
                object7.M43 = 0.0f;
                object8.M41 = 0.0f;
                object8.M42 = t8;
                object8.M43 = 0.0f;
            }
            // Downward scrolling refills a slot leaving the bottom with the row offset (eight) above
            // currentLine, so currentLine keeps meaning the row in the lowest slot. It stops once
            // currentLine - offset reaches 0, the first placeholder row. The check t0 != 0 also
            // halts motion whenever slot 0 sits exactly at y = 0.
            if (direction == 1 && currentLine - offset > 0 && t0 != 0)
            {
                // This is the upward case in reverse. currentLine drops by one, and the wrapped
                // slot, now at the top, gets the row offset above it. Example: with currentLine
                // 20, the slot at -4.5 becomes row 11 at 4.5, and the lowest remaining slot shows
                // row 19, the new currentLine.
                if (t0 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line0 = currentLine - offset;
                        releaseMesh(ref mesh3DText0);
                        mesh3DText0 = Mesh.TextFromFont(device, currentFont, textLine[line0], 100000, 0.0001f);
                        t0 = 4.5f;
                    }
                }
                if (t1 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line1 = currentLine - offset;
                        releaseMesh(ref mesh3DText1);
                        mesh3DText1 = Mesh.TextFromFont(device, currentFont, textLine[line1], 100000, 0.0001f);
                        t1 = 4.5f;
                    }
                }
                if (t2 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line2 = currentLine - offset;
                        releaseMesh(ref mesh3DText2);
                        mesh3DText2 = Mesh.TextFromFont(device, currentFont, textLine[line2], 100000, 0.0001f);
                        t2 = 4.5f;
                    }
                }
                if (t3 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line3 = currentLine - offset;
                        releaseMesh(ref mesh3DText3);
                        mesh3DText3 = Mesh.TextFromFont(device, currentFont, textLine[line3], 100000, 0.0001f);
                        t3 = 4.5f;
                    }
                }
                if (t4 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line4 = currentLine - offset;
                        releaseMesh(ref mesh3DText4);
                        mesh3DText4 = Mesh.TextFromFont(device, currentFont, textLine[line4], 100000, 0.0001f);
                        t4 = 4.5f;
                    }
                }
                if (t5 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line5 = currentLine - offset;
                        releaseMesh(ref mesh3DText5);
                        mesh3DText5 = Mesh.TextFromFont(device, currentFont, textLine[line5], 100000, 0.0001f);
                        t5 = 4.5f;
                    }
                }
                if (t6 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line6 = currentLine - offset;
                        releaseMesh(ref mesh3DText6);
                        mesh3DText6 = Mesh.TextFromFont(device, currentFont, textLine[line6], 100000, 0.0001f);
                        t6 = 4.5f;
                    }
                }
                if (t7 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line7 = currentLine - offset;
                        releaseMesh(ref mesh3DText7);
                        mesh3DText7 = Mesh.TextFromFont(device, currentFont, textLine[line7], 100000, 0.0001f);
                        t7 = 4.5f;
                    }
                }
                if (t8 <= -4.5)
                {
                    currentLine = currentLine - 1;
                    if (currentLine - offset >= 0)
                    {
                        line8 = currentLine - offset;
                        releaseMesh(ref mesh3DText8);
                        mesh3DText8 = Mesh.TextFromFont(device, currentFont, textLine[line8], 100000, 0.0001f);
                        t8 = 4.5f;
                    }
                }
                object0.M41 = 0.0f;
                object0.M42 = t0;
                object0.M43 = 0.0f;
                object1.M41 = 0.0f;
                object1.M42 = t1;
                object1.M43 = 0.0f;
                object2.M41 = 0.0f;
                object2.M42 = t2;
                object2.M43 = 0.0f;
                object3.M41 = 0.0f;
                object3.M42 = t3;
                object3.M43 = 0.0f;
                object4.M41 = 0.0f;
                object4.M42 = t4;
                object4.M43 = 0.0f;
                object5.M41 = 0.0f;
                object5.M42 = t5;
                object5.M43 = 0.0f;
                object6.M41 = 0.0f;
                object6.M42 = t6;
                object6.M43 = 0.0f;
                object7.M41 = 0.0f;
                object7.M42 = t7;
                object7.M43 = 0.0f;
                object8.M41 = 0.0f;
                object8.M42 = t8;
                object8.M43 = 0.0f;
            }
        }

        /// <summary>
        /// Reloads the rows shown by the nine slots from whatever array textLine now points to.
        /// line0 to line8 and the heights are kept, so changing alignment does not move the scroll
        /// position. It does nothing before a file is loaded.
        /// </summary>
        private void alignText()
        {

            if (loaded != 1)
                return;
            Device device = d3dDevice;
            string s0 = textLine[line0];        
            string s1 = textLine[line1];        
            string s2 = textLine[line2];
            string s3 = textLine[line3];
            string s4 = textLine[line4];
            string s5 = textLine[line5];
            string s6 = textLine[line6];
            string s7 = textLine[line7];
            string s8 = textLine[line8];
          // Any failure building a mesh is swallowed and logged to the console. The slot that
          // failed is left empty, and the slots after it keep their old meshes.
          try{
            releaseMesh(ref mesh3DText0);
            mesh3DText0 = Mesh.TextFromFont(device, currentFont, s0, 100000, 0.0001f);
            releaseMesh(ref mesh3DText1);
            mesh3DText1 = Mesh.TextFromFont(device, currentFont, s1, 100000, 0.0001f);
            releaseMesh(ref mesh3DText2);
            mesh3DText2 = Mesh.TextFromFont(device, currentFont, s2, 100000, 0.0001f);
            releaseMesh(ref mesh3DText3);
            mesh3DText3 = Mesh.TextFromFont(device, currentFont, s3, 100000, 0.0001f);
            releaseMesh(ref mesh3DText4);
            mesh3DText4 = Mesh.TextFromFont(device, currentFont, s4, 100000, 0.0001f);
            releaseMesh(ref mesh3DText5);
            mesh3DText5 = Mesh.TextFromFont(device, currentFont, s5, 100000, 0.0001f);
            releaseMesh(ref mesh3DText6);
            mesh3DText6 = Mesh.TextFromFont(device, currentFont, s6, 100000, 0.0001f);
            releaseMesh(ref mesh3DText7);
            mesh3DText7 = Mesh.TextFromFont(device, currentFont, s7, 100000, 0.0001f);
            releaseMesh(ref mesh3DText8);
            mesh3DText8 = Mesh.TextFromFont(device, currentFont, s8, 100000, 0.0001f);
           }
          catch
          {
              Console.WriteLine("error5");
              
          } 
        }



        /// <summary>
        /// Key handler for the control window; screen2_KeyDown repeats it for the prompt window.
        /// Ctrl+Q restarts the script, Ctrl+1 and Ctrl+2 move the prompt window, and the single
        /// keys change alignment, speed, direction, page, view mode, colours or file.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.Q)
            {
                if (loaded == 1)
                {
                    resetFile();
                }

            }


            // Each move first restores the prompt window, then shifts its left edge, then
            // maximizes it again. The maximize therefore applies at the new position: x = 0 for
            // the primary screen, or just past the primary screen's width for the second one.
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.D1)
            {
                screen2.WindowState = FormWindowState.Normal;
                screen2.Left = (0);
                screen2.ControlBox = false;
                screen2.WindowState = FormWindowState.Maximized;
            }
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.D2)
            {
                screen2.WindowState = FormWindowState.Normal;
                screen2.Left = (Screen.PrimaryScreen.Bounds.Width + 1);
                screen2.ControlBox = false;
                screen2.WindowState = FormWindowState.Maximized;
            }
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Escape:
                    Close();
                    break;
                case System.Windows.Forms.Keys.F1:
                    // F1 shows the help window docked to the right of this one, placed the same
                    // way as in DPFORM_Move, or hides it if it is visible.
                    if (helpWindow.Visible == false)
                    {
                        ontop = 1;
                        screen2.TopMost = true;
                        helpWindow.Visible = true;
                        helpWindow.Top = this.Top;
                        helpWindow.Height = this.Height;
                        helpWindow.Left = (this.Location.X + this.Width);
                    }
                    else
                    {
                        helpWindow.Visible = false;
                    }
                    break;
                case System.Windows.Forms.Keys.H:
                    // H flips ontop. Clearing it also hides the help window.
                    if (ontop == 0)
                    {
                        ontop = 1;
                        screen2.TopMost = true;
                    }    
                    else
                    {
                        ontop = 0;
                        screen2.TopMost = true;
                        helpWindow.Visible = false;
                    }
                    break;
                case System.Windows.Forms.Keys.L:
                    if (loaded == 1)
                    {
                        alignment = -1.0f;
                        // Switching alignment only repoints textLine and rebuilds the visible
                        // meshes. The row indexes are the same in all three arrays, so the same
                        // rows stay in view.
                        textLine = textLineL;
                        alignText();
                    }
                    break;
                case System.Windows.Forms.Keys.C:
                    if (loaded == 1)
                    {
                        alignment = 0.0f;
                        textLine = textLineC;
                        alignText();
                    }
                    break;
                case System.Windows.Forms.Keys.Z:
                    if (loaded == 1)
                    {
                        // Z steps back one page of eight rows and stops at page 0.
                        if (scrollVal - 1 >= 0)
                        {
                            scrollVal = scrollVal - 1;
                            scrollUpDown();
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.X:
                    if (loaded == 1)
                    {
                        // X steps forward only while scrollVal + 1 < endline / 8. With endline 60,
                        // the bound is 7, so the last reachable page is 6, which shows rows 48 to
                        // 56.
                        if (scrollVal + 1 < endline / 8)
                        {
                            scrollVal = scrollVal + 1;
                            scrollUpDown();
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Left:
                    if (loaded == 1)
                    {
                        // Speed is units per frame. Each press changes it by 0.0005, and Left
                        // stops lowering it at zero.
                        if (scroll > 0)
                            scroll = scroll - 0.0005f;
                    }
                    break;
                case System.Windows.Forms.Keys.R:
                    if (loaded == 1)
                    {
                        alignment = 1.0f;
                        textLine = textLineR;
                        alignText();
                    }
                    break;

                case System.Windows.Forms.Keys.Right:
                    if (loaded == 1)
                    {
                        // Right raises the speed by 0.0005 per press, with no upper limit.
                        scroll = scroll + 0.0005f;
                    }
                    break;
                case System.Windows.Forms.Keys.Up:
                    if (loaded == 1)
                    {
                        // Up and Down set the direction and reset toggle to 1, so the next Space
                        // pauses rather than resumes.
                        direction = 0;
                        toggle = 1;
                        toggleDirection = direction;

                    }
                    break;
                case System.Windows.Forms.Keys.Down:
                    if (loaded == 1)
                    {
                        direction = 1;
                        toggle = 1;
                        toggleDirection = direction;
                    }
                    break;
                case System.Windows.Forms.Keys.Space:
                    if (loaded == 1)
                    {
                        // Space pauses and resumes. Example: while scrolling down (direction 1),
                        // Space makes toggle -1, saves 1 in toggleDirection and sets direction to
                        // -1; a second Space restores direction 1. Before Up or Down has been
                        // pressed, toggleDirection is -1, so resuming keeps the text still.
                        toggle = toggle * (-1);

                        if (toggle == -1)
                        {
                            toggleDirection = direction;
                            direction = -1;
                        }
                        else
                        {
                            direction = toggleDirection;
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.F:
                    if (loaded == 1)
                    {
                        // F changes only the prompt view, because Render reads flip on every
                        // frame. The title shows the file name, the row count and the current
                        // mode.
                        flip = -flip;
                        if (flip == 1)
                        {
                            Text = "DP - " + theFileName + " - " + line + " - Mirror | f1 = help";
                        }
                        else
                        {
                            Text = "DP - " + theFileName + " - " + line + " - Normal | f1 = help";
                        }
                    }
                    break;
                 case System.Windows.Forms.Keys.I:
                    if (loaded == 1)
                    {
                        invert = -invert;
                        if (invert == 1)
                        {
                          textMaterial.AmbientColor = textMaterial.DiffuseColor = new ColorValue(255, 255, 255, 255);
                          backColor = Color.Black;
                        }
                        else
                        {
                          textMaterial.AmbientColor = textMaterial.DiffuseColor = new ColorValue(0,0,0,255);
                          backColor = Color.White;
                        }
                    }
                    break;
                case Keys.O:
                    // O works whether or not a file is loaded. direction -1 stops scrolling, and
                    // ontop 0 keeps Render from forcing TopMost while the modal dialog is open.
                    // parseString must follow Open, and resetFile must follow parseString, because
                    // resetFile loads rows 0 to 8 and puts line in the title.
                    direction = -1;
                    ontop = 0;
                    Open();
                    ontop = 1;
                    parseString();
                    resetFile();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns to the start of the script: updates the title, sets the slot heights 4.5 down to
        /// -3.5 with rows 0 to 8, sets page 0 and creates the triangle marker. currentLine ends at
        /// 8, the row in the lowest slot, so upward scrolling loads row 9 next. Speed, direction
        /// and the active aligned array are kept.
        /// </summary>
        private void resetFile()
        {

            if (flip == 1)
            {
                            Text = "DP - " + theFileName + " - " + line + " - Mirror | f1 = help";
            }
            else
            {
                            Text = "DP - " + theFileName + " - " + line + " - Normal | f1 = help";
            }

            float maxT = 4.5f;

            object0.M41 = 0.0f;
            object0.M42 = maxT;
            object0.M43 = 0.0f;
            object1.M41 = 0.0f;
            object1.M42 = maxT - 1.0f;
            object1.M43 = 0.0f;
            object2.M41 = 0.0f;
            object2.M42 = maxT - 2.0f;
            object2.M43 = 0.0f;
            object3.M41 = 0.0f;
            object3.M42 = maxT - 3.0f;
            object3.M43 = 0.0f;
            object4.M41 = 0.0f;
            object4.M42 = maxT - 4.0f;
            object4.M43 = 0.0f;
            object5.M41 = 0.0f;
            object5.M42 = maxT - 5.0f;
            object5.M43 = 0.0f;
            object6.M41 = 0.0f;
            object6.M42 = maxT - 6.0f;
            object6.M43 = 0.0f;
            object7.M41 = 0.0f;
            object7.M42 = maxT - 7.0f;
            object7.M43 = 0.0f;
            object8.M41 = 0.0f;
            object8.M42 = maxT - 8.0f;
            object8.M43 = 0.0f;


            Device device = d3dDevice;
            currentLine = 0;
            scrollVal = 0;
            line0 = 0;
            line1 = 1;
            line2 = 2;
            line3 = 3;
            line4 = 4;
            line5 = 5;
            line6 = 6;
            line7 = 7;
            line8 = 8;
            releaseMesh(ref mesh3DText0);
            mesh3DText0 = Mesh.TextFromFont(device, currentFont, textLine[0], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText1);
            mesh3DText1 = Mesh.TextFromFont(device, currentFont, textLine[1], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText2);
            mesh3DText2 = Mesh.TextFromFont(device, currentFont, textLine[2], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText3);
            mesh3DText3 = Mesh.TextFromFont(device, currentFont, textLine[3], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText4);
            mesh3DText4 = Mesh.TextFromFont(device, currentFont, textLine[4], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText5);
            mesh3DText5 = Mesh.TextFromFont(device, currentFont, textLine[5], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText6);
            mesh3DText6 = Mesh.TextFromFont(device, currentFont, textLine[6], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText7);
            mesh3DText7 = Mesh.TextFromFont(device, currentFont, textLine[7], 1000000, 0.0001f);
            releaseMesh(ref mesh3DText8);
            mesh3DText8 = Mesh.TextFromFont(device, currentFont, textLine[8], 1000000, 0.0001f);
            // The marker is a three-sided polygon with side length 1. Render draws it at a fixed
            // position beside the text.
            releaseMesh(ref triangle);
            triangle = Mesh.Polygon(device, 1, 3);
            currentLine = 8;
        }
        /// <summary>
        /// Reads the chosen text file into fileText. If the dialog is cancelled or the read fails,
        /// fileText stays "No File Opened" and the name stays empty. loaded is still set, so that
        /// message becomes the script.
        /// </summary>
        private void Open()
        {
            fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Text File (*.TXT)|*.TXT";
            fileDialog.Multiselect = false;
            fileDialog.Title = "Text File Select";
            fileDialog.ShowDialog();

            fileText = "No File Opened";
            theFileName = "";
            try
            {
              FileStream f0 = new FileStream(fileDialog.FileName, FileMode.Open, FileAccess.Read);
              theFileName = fileDialog.FileName;
              StreamReader sr = new StreamReader(f0);
              fileText = sr.ReadToEnd();
              sr.Close();
              f0.Close();
            }
            catch
            {
              Console.WriteLine("error");
            }
            loaded = 1;
            // The title shows only the part after the last backslash, cut to 10 characters; a file
            // named opening-remarks.txt shows as opening-re. An empty name splits into one empty
            // piece and stays empty.
            string[] s2;
            char[] splitOnThese = new char[1];
            splitOnThese[0] = '\\';
            s2 = theFileName.Split(splitOnThese);
            theFileName = s2[s2.Length -1];
            if (theFileName.Length >= 10)
            {
                theFileName = theFileName.Substring(0, 10);
            }
            helpWindow.Refresh();
        }
        
        /// <summary>
        /// Releases the mesh a slot holds and empties the slot, before it is given a new one.
        /// </summary>
        private static void releaseMesh(ref Mesh mesh)
        {
            if (mesh != null)
                mesh.Dispose();
            mesh = null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        /// <summary>
        /// Startup order: check for a hardware device, create the prompt window, size and show the
        /// control window, then build Direct3D in Init. setWindow2 has to run before Init, because
        /// Init creates a swap chain on screen2's handle. The using block disposes the form once
        /// Application.Run returns.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            using (DPFORM f0 = new DPFORM())
            {
                if(f0.dxtest() == 0)
                {
                 dpscreen2 = new System.Windows.Forms.Form();
                 dpscreen2.Visible = true;
                 f0.Width = 320;
                 f0.Height = 240;
                 f0.Show();
                 f0.setWindow2(dpscreen2);
                 f0.Init();        
                 Application.Run(f0);
                }
            }
        }
        /// <summary>
        /// Stores the prompt window and places it maximized at the top left of the primary screen,
        /// without a control box.
        /// </summary>
        private void setWindow2(System.Windows.Forms.Form window2)
        {
            screen2 = window2;
            screen2.Left = 0;
            screen2.Top = 0;
            screen2.ControlBox = false;
            screen2.ShowIcon = false;
            screen2.MinimizeBox = false;
            screen2.WindowState = FormWindowState.Maximized;

        }
        /// <summary>
        /// Stores a third window and places it at the left edge, 300 pixels down, keeping its
        /// control box.
        /// </summary>
        private void setWindow3(System.Windows.Forms.Form window3)
        {
            screen3 = window3;
            screen3.Left = 0;
            screen3.Top = 300;
            screen3.ControlBox = true;
            screen3.ShowIcon = false;
        }
        /// <summary>
        /// Creates a first device and swap chains, then passes the device to OnResetDevice, which
        /// disposes them and builds the ones that are actually used. After that it hooks the prompt
        /// window's keys and starts frameTimer, whose ticks invalidate the form and so drive
        /// OnPaint.
        /// </summary>
        private void Init()
        {

            Caps caps = Manager.GetDeviceCaps(Manager.Adapters.Default.Adapter, DeviceType.Hardware);            
            CreateFlags   flags;
            // Vertex processing runs in hardware when the card supports hardware transform and
            // lighting, and in software otherwise.
            if (caps.DeviceCaps.SupportsHardwareTransformAndLight)
                flags = CreateFlags.HardwareVertexProcessing;
            else
                flags = CreateFlags.SoftwareVertexProcessing;
            Microsoft.DirectX.Direct3D.PresentParameters presentAttribs = new Microsoft.DirectX.Direct3D.PresentParameters();
            presentAttribs.BackBufferFormat = Format.Unknown;
            presentAttribs.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
            presentAttribs.Windowed = true;
            presentAttribs.EnableAutoDepthStencil = true;
            presentAttribs.AutoDepthStencilFormat = DepthFormat.D16;
            presentAttribs.PresentationInterval = Microsoft.DirectX.Direct3D.PresentInterval.Immediate;


            // The device's own window is this form. The two extra swap chains below let the one
            // device present into the control window and into the prompt window.
            this.d3dDevice = new Microsoft.DirectX.Direct3D.Device(0, DeviceType.Hardware, this, flags, new Microsoft.DirectX.Direct3D.PresentParameters[]{ presentAttribs });

         
            Microsoft.DirectX.Direct3D.PresentParameters presentParams = new Microsoft.DirectX.Direct3D.PresentParameters();
            presentParams.BackBufferCount = 1;
            presentParams.AutoDepthStencilFormat = DepthFormat.D16;
            presentParams.EnableAutoDepthStencil = true;
            presentParams.DeviceWindowHandle = this.Handle;
            presentParams.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
            presentParams.Windowed = true;
            presentParams.PresentationInterval = Microsoft.DirectX.Direct3D.PresentInterval.Immediate;
            view1Swap = new SwapChain(d3dDevice, presentParams);


            Microsoft.DirectX.Direct3D.PresentParameters scenePresentParams = new Microsoft.DirectX.Direct3D.PresentParameters();
           
            scenePresentParams.BackBufferCount = 1;
            scenePresentParams.AutoDepthStencilFormat = DepthFormat.D16;
            scenePresentParams.EnableAutoDepthStencil = true;
            scenePresentParams.DeviceWindowHandle = screen2.Handle;
            scenePresentParams.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
            scenePresentParams.Windowed = true;
            presentParams.PresentationInterval = Microsoft.DirectX.Direct3D.PresentInterval.Immediate;
            view2Swap = new SwapChain(d3dDevice, scenePresentParams);

            view1Surface = view1Swap.GetBackBuffer(0, BackBufferType.Mono);
            view2Surface = view2Swap.GetBackBuffer(0, BackBufferType.Mono);

            // Hook the device reset event.
            d3dDevice.DeviceReset += new System.EventHandler(this.OnResetDevice);
            // Passing the device as sender makes OnResetDevice dispose it together with both
            // chains and surfaces. view1Swap, view2Swap and their surfaces must therefore exist
            // before this call.
            OnResetDevice(d3dDevice, null);
            screen2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.screen2_KeyDown);
            // An interval of 1 asks for the next frame as soon as the timer can fire.
            frameTimer.Interval = 1;
            frameTimer.Tick += delegate { Invalidate(); };
            frameTimer.Start();

            ShowIcon = false;
        }
        /// <summary>
        /// Rebuilds the device, both swap chains, the camera, the lights and the splash text. Init
        /// calls it directly once. It also handles the reset event of each device it makes.
        /// </summary>
        public void OnResetDevice(object sender, EventArgs e)
        {
            // sender must be a Device, otherwise the cast throws.
            Device dev = (Device)sender;
            // The old swap chains, back buffers and device are released before new ones are made.
            // Render always draws to view1Surface and view2Surface, so those must be replaced
            // together with the chains.
            view2Swap.Dispose();
            view1Swap.Dispose();
            view1Surface.Dispose();
            view2Surface.Dispose();
            dev.Dispose();
            Caps caps = Manager.GetDeviceCaps(Manager.Adapters.Default.Adapter, DeviceType.Hardware);
            CreateFlags flags;
            if (caps.DeviceCaps.SupportsHardwareTransformAndLight)
                flags = CreateFlags.HardwareVertexProcessing;
            else
                flags = CreateFlags.SoftwareVertexProcessing;
            Microsoft.DirectX.Direct3D.PresentParameters presentAttribs = new Microsoft.DirectX.Direct3D.PresentParameters();
            presentAttribs.BackBufferFormat = Format.Unknown;
            // The back buffer sizes are fixed regardless of window size: 640x480 for the device,
            // 320x240 for the control window chain and 640x480 for the prompt window chain.
            presentAttribs.BackBufferHeight = 480;
            presentAttribs.BackBufferWidth = 640;
            presentAttribs.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
            presentAttribs.Windowed = true;
            presentAttribs.EnableAutoDepthStencil = true;
            presentAttribs.AutoDepthStencilFormat = DepthFormat.D16;
            presentAttribs.PresentationInterval = Microsoft.DirectX.Direct3D.PresentInterval.Immediate;


            // The device is recreated here rather than reused. dev is pointed at the new device so
            // the reset handler, render states, lights and projection below apply to the device
            // that Render uses.
            this.d3dDevice = new Microsoft.DirectX.Direct3D.Device(0, DeviceType.Hardware, this, flags, new Microsoft.DirectX.Direct3D.PresentParameters[] { presentAttribs });
            dev = d3dDevice;
            dev.DeviceReset += new System.EventHandler(this.OnResetDevice);
            Microsoft.DirectX.Direct3D.PresentParameters presentParams = new Microsoft.DirectX.Direct3D.PresentParameters();
            presentParams.AutoDepthStencilFormat = DepthFormat.D16;
            presentParams.BackBufferCount = 1;
            presentParams.EnableAutoDepthStencil = true;
            presentParams.BackBufferHeight = 240;
            presentParams.BackBufferWidth = 320;
            presentParams.DeviceWindowHandle = this.Handle;
            presentParams.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
            presentParams.Windowed = true;
            presentParams.PresentationInterval = Microsoft.DirectX.Direct3D.PresentInterval.Immediate;
            view1Swap = new SwapChain(d3dDevice, presentParams);

            Microsoft.DirectX.Direct3D.PresentParameters scenePresentParams = new Microsoft.DirectX.Direct3D.PresentParameters();
            scenePresentParams.BackBufferCount = 1;
            scenePresentParams.AutoDepthStencilFormat = DepthFormat.D16;
            scenePresentParams.EnableAutoDepthStencil = true;
            scenePresentParams.DeviceWindowHandle = screen2.Handle;
            scenePresentParams.BackBufferHeight = 480;
            scenePresentParams.BackBufferWidth = 640;
            scenePresentParams.SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard;
            scenePresentParams.Windowed = true;
            scenePresentParams.PresentationInterval = Microsoft.DirectX.Direct3D.PresentInterval.Immediate;
            view2Swap = new SwapChain(d3dDevice, scenePresentParams);

            view1Surface = view1Swap.GetBackBuffer(0, BackBufferType.Mono);
            view2Surface = view2Swap.GetBackBuffer(0, BackBufferType.Mono);


            // Turn on the zbuffer
            dev.Transform.Projection = Microsoft.DirectX.Matrix.PerspectiveFovLH(Geometry.DegreeToRadian(45.0f), (float)ClientSize.Width / ClientSize.Height, 0.1f, 100.0f);
            dev.RenderState.ZBufferEnable = true;

            // Turn on lights
            dev.RenderState.Lighting = true;
            dev.RenderState.SpecularEnable = true;
           

            // Directional light 0
            dev.Lights[0].Type = LightType.Directional;
            // Two white directional lights, aimed along (1, 0, 1) and (1, 0, -1), light the text
            // from either side, on top of the gray ambient set below.
            dev.Lights[0].Direction = new Vector3(1, 0, 1);
            dev.Lights[0].Diffuse = Color.White;
            dev.Lights[0].Specular = Color.White;
            dev.Lights[0].Enabled = true;
            // Directional light 1
            dev.Lights[1].Type = LightType.Directional;
            dev.Lights[1].Direction = new Vector3(1, 0, -1);
            dev.Lights[1].Diffuse = Color.White;
            dev.Lights[1].Specular = Color.White;
            dev.Lights[1].Enabled = true;

           
            dev.RenderState.Ambient = Color.Gray;
            // Meshes from a previous device are released and their slots emptied before the splash
            // meshes fill slots 0 to 3. Render skips slots 4 to 8 and the marker until rows fill
            // them again.
            releaseMesh(ref mesh3DText0);
            releaseMesh(ref mesh3DText1);
            releaseMesh(ref mesh3DText2);
            releaseMesh(ref mesh3DText3);
            releaseMesh(ref mesh3DText4);
            releaseMesh(ref mesh3DText5);
            releaseMesh(ref mesh3DText6);
            releaseMesh(ref mesh3DText7);
            releaseMesh(ref mesh3DText8);
            releaseMesh(ref triangle);
            
            // currentFont is used for every text mesh, including the rows built later by the
            // scroll, alignment and reset code.
            currentFont = new System.Drawing.Font("Courier New", 10, System.Drawing.FontStyle.Bold);
          
            // Create a text string using a 3D polygonal mesh
            string s0 = "        ###         ";
            string s1 = "   Direct  Prompt   ";
            string s2 = "www.prompter.example";
            string s3 = "    Version 1.2     ";
            mesh3DText0 = Mesh.TextFromFont(d3dDevice, currentFont, s0, 10, 0.0000000001f);
            mesh3DText1 = Mesh.TextFromFont(d3dDevice, currentFont, s1, 10, 0.000000000001f);
            mesh3DText2 = Mesh.TextFromFont(d3dDevice, currentFont, s2, 10, 0.00000000001f);
            mesh3DText3 = Mesh.TextFromFont(d3dDevice, currentFont, s3, 10, 0.000000000001f);
           
            // With maxT 0, the four splash rows sit at heights 0 to -3, around the middle of the
            // view, until a file is opened.
            float maxT = 0;
            // Now we must move the textMesh into the correct place in the scene
            object0.M41 = 0.0f;
            object0.M42 = maxT;
            object0.M43 = 0.0f;
            object1.M41 = 0.0f;
            object1.M42 = maxT - 1.0f;
            object1.M43 = 0.0f;
            object2.M41 = 0.0f;
            object2.M42 = maxT - 2.0f;
            object2.M43 = 0.0f;
            object3.M41 = 0.0f;
            object3.M42 = maxT - 3.0f;
            object3.M43 = 0.0f;
            object4.M41 = 0.0f;
            object4.M42 = maxT - 4.0f;
            object4.M43 = 0.0f;
            object5.M41 = 0.0f;
            object5.M42 = maxT - 5.0f;
            object5.M43 = 0.0f;
            object6.M41 = 0.0f;
            object6.M42 = maxT - 6.0f;
            object6.M43 = 0.0f;
            object7.M41 = 0.0f;
            object7.M42 = maxT - 7.0f;
            object7.M43 = 0.0f;
            object8.M41 = 0.0f;
            object8.M42 = maxT - 8.0f;
            object8.M43 = 0.0f;

            // The material starts white, which matches invert = 1.
            textMaterial.AmbientColor = textMaterial.DiffuseColor = new ColorValue(255, 255, 255, 255);
            screen2.Width = 1024;
            screen2.Height = 768;
            
        }
        /// <summary>
        /// Draws the same nine slots twice on the one device: first into the control window chain,
        /// then into the prompt screen chain. Any exception is caught so a lost device skips the
        /// frame instead of stopping the paint loop, and a scene it leaves open is ended, or every
        /// later BeginScene would fail.
        /// </summary>
        private void Render()
        {
            // While ontop is 1, TopMost is reasserted on the control window every frame.
            if (ontop == 1)
                TopMost = true;
            bool inScene = false;
            try
            {

                d3dDevice.SetRenderTarget(0, view1Surface);
                d3dDevice.Clear(ClearFlags.ZBuffer|ClearFlags.Target, backColor, 1.0f, 0);
                d3dDevice.BeginScene();
                inScene = true;


                // Translating the view by -5.25 on x and +9 on z puts the rows, which start at x =
                // 0, to the left of centre and nine units in front of the camera.
                d3dDevice.Transform.View = Microsoft.DirectX.Matrix.Translation(-5.25f, 0.0f, 9.0f);

                Device device = d3dDevice;


                device.Transform.World = Microsoft.DirectX.Matrix.Identity;
                device.Material = textMaterial;

               
                if (mesh3DText0 != null)
                {                    
                    device.Material = textMaterial;
                    device.Transform.World = object0;
                    mesh3DText0.DrawSubset(0);

                }
                if (mesh3DText1 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object1;
                    mesh3DText1.DrawSubset(0);

                }
                if (mesh3DText2 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object2;
                    mesh3DText2.DrawSubset(0);

                }
                if (mesh3DText3 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object3;
                    mesh3DText3.DrawSubset(0);

                }
                if (mesh3DText4 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object4;
                    mesh3DText4.DrawSubset(0);

                }
                if (mesh3DText5 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object5;
                    mesh3DText5.DrawSubset(0);

                }
                if (mesh3DText6 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object6;
                    mesh3DText6.DrawSubset(0);

                }
                if (mesh3DText7 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object7;
                    mesh3DText7.DrawSubset(0);

                }
                if (mesh3DText8 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object8;
                    mesh3DText8.DrawSubset(0);

                }
               
                // The marker uses its own view, pitched 180 degrees before the same translation,
                // and a fixed world position, so it stays put while the rows scroll.
                if (triangle != null)
                {
                    objectTriangle.M41 = -8.50f;
                    objectTriangle.M42 = 0.25f;
                    objectTriangle.M43 = -13.0f;
                    d3dDevice.Transform.View = Microsoft.DirectX.Matrix.RotationYawPitchRoll(Geometry.DegreeToRadian(0.0f), Geometry.DegreeToRadian(180.0f), 0.0f) *
                                               Microsoft.DirectX.Matrix.Translation(-5.25f, 0.0f, 9.0f);
                    device.Material = textMaterial;
                    device.Transform.World = objectTriangle;
                    triangle.DrawSubset(0);

                }
                // Ending the scene
                d3dDevice.EndScene();
                inScene = false;
                
                // Present
                view1Swap.Present();


                // yaw is 180 in mirror mode. A half turn about y negates x and z before the
                // translation, so the rows read reversed. Because the shift is 5.25 * flip, x = 0
                // lands at +5.25 instead of -5.25, and z = 0 still lands nine units ahead.
                int yaw = 180;
                if (flip == -1)
                    yaw = 0;

                      d3dDevice.SetRenderTarget(0, view2Surface);
                      d3dDevice.Clear(ClearFlags.ZBuffer | ClearFlags.Target, backColor, 1.0f, 0);
                      d3dDevice.BeginScene();
                      inScene = true;
                      d3dDevice.Transform.View = Microsoft.DirectX.Matrix.RotationYawPitchRoll(Geometry.DegreeToRadian(yaw), Geometry.DegreeToRadian(0.0f), 0.0f) *
                                                 Microsoft.DirectX.Matrix.Translation(5.25f * flip, 0.0f, 9.0f);


                d3dDevice.Transform.World = Microsoft.DirectX.Matrix.Identity;
                if (mesh3DText0 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object0;
                    mesh3DText0.DrawSubset(0);

                }
                if (mesh3DText1 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object1;
                    mesh3DText1.DrawSubset(0);

                }
                if (mesh3DText2 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object2;
                    mesh3DText2.DrawSubset(0);

                }
                if (mesh3DText3 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object3;
                    mesh3DText3.DrawSubset(0);

                }
                if (mesh3DText4 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object4;
                    mesh3DText4.DrawSubset(0);

                }
                if (mesh3DText5 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object5;
                    mesh3DText5.DrawSubset(0);

                }
                if (mesh3DText6 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object6;
                    mesh3DText6.DrawSubset(0);

                }
                if (mesh3DText7 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object7;
                    mesh3DText7.DrawSubset(0);

                }
                if (mesh3DText8 != null)
                {
                    device.Material = textMaterial;
                    device.Transform.World = object8;
                    mesh3DText8.DrawSubset(0);

            }

                if (triangle != null)
                {
                    // In normal mode the marker is drawn exactly as in the control view. In mirror
                    // mode it gets a different position and the mirrored view.
                    if (flip == -1)
                    {
                        objectTriangle.M41 = -8.50f; 
                        objectTriangle.M42 = 0.25f; 
                        objectTriangle.M43 = -13.0f; 
                        d3dDevice.Transform.View = Microsoft.DirectX.Matrix.RotationYawPitchRoll(Geometry.DegreeToRadian(0.0f), Geometry.DegreeToRadian(180.0f), 0.0f) *
                                                   Microsoft.DirectX.Matrix.Translation(-5.25f, 0.0f, 9.0f);
                    }
                    else
                    {
                        objectTriangle.M41 = -19.0f; 
                        objectTriangle.M42 = -0.25f; 
                        objectTriangle.M43 = -13.0f; 
                        d3dDevice.Transform.View = Microsoft.DirectX.Matrix.RotationYawPitchRoll(Geometry.DegreeToRadian(yaw), Geometry.DegreeToRadian(0.0f), 0.0f) *
                                                   Microsoft.DirectX.Matrix.Translation(-5.25f*flip, 0.0f, 9.0f);
                    }
                    device.Material = textMaterial;
                    device.Transform.World = objectTriangle;
                    triangle.DrawSubset(0);
                }
                // Ending the scene
                d3dDevice.EndScene();
                inScene = false;

                // Present
                view2Swap.Present();
            }
            catch
            {
                if (inScene)
                    d3dDevice.EndScene();
                Console.WriteLine("error2");
            }


        }

        /// <summary>
        /// Builds a machine string: 10 random characters, the volume serial number of drive C: read
        /// through WMI, then 10 more random characters. Each random character is a capital letter
        /// with probability 1/3 and a digit otherwise. validate drops 10 characters from each end
        /// before comparing, so only the serial in the middle counts.
        /// </summary>
        private string promptKey()
        {
            string diskserialkey = "";            
            string progserialkey = "";
            string keyBin                   = "";
            
            string diskdriveletter = "C";
            
            // The WMI object path selects the logical disk whose DeviceID is C:.
            ManagementObject dissk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + diskdriveletter + @":""");
            dissk.Get();
            
            diskserialkey = dissk["VolumeSerialNumber"].ToString();
            System.Random randNum = new Random();

            for (int i = 0; i < 10; i++)
            {
                if (randNum.Next(3) == 0)
                {
                    progserialkey = progserialkey + (char)(randNum.Next(26) + 65);
                }
                else
                {
                    progserialkey = progserialkey + (char)(randNum.Next(10) + 48);
                }
                if (randNum.Next(3) == 0)
                {
                    keyBin = keyBin + (char)(randNum.Next(26) + 65);
                }
                else
                {
                    keyBin = keyBin + (char)(randNum.Next(10) + 48);
                }
            }
            diskserialkey = progserialkey + diskserialkey + keyBin;
            return diskserialkey;
        }

        /// <summary>
        /// Sets valid to 1 only when the first line of the key file, with its first and last 10
        /// characters dropped, equals this machine's volume serial. Example: with an 8-character
        /// serial, a 28-character key line has its characters 10 through 17 compared with the
        /// middle of promptKey's result.
        /// </summary>
        private void validate()
        {
            valid = 1;
            string key = "";
            // promptKey runs before the try, so an exception from the disk query is not caught
            // here and leaves the constructor.
            string disk = promptKey();
            try
            {
                StreamReader f0 = new StreamReader("C:/Program Files/Direct Prompt/key");
                key = f0.ReadLine();
                f0.Close();
                if (key.Substring(10, key.Length - 20) == disk.Substring(10, disk.Length - 20))
                {
                    valid = 1;
                }
                else
                {
                    valid = 0;
                }
            }
            catch
            {
                // A missing key file, an empty file, or a first line shorter than 20 characters
                // ends here and leaves the program in demo mode.
                valid = 0;

                Console.WriteLine("error3");
            }

        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Handles keys pressed while the prompt window has focus; Init attaches it to screen2. It
        /// repeats OnKeyDown case for case, so any change to a key's behaviour has to be made in
        /// both handlers.
        /// </summary>
        private void screen2_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.Q)
            {
                if (loaded == 1)
                {
                    resetFile();
                }

            }


            // Here Ctrl+1 and Ctrl+2 move the same screen2 window that this handler serves,
            // keeping focus on the moved window.
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.D1)
            {
                screen2.WindowState = FormWindowState.Normal;
                screen2.Left = (0);
                screen2.ControlBox = false;
                screen2.WindowState = FormWindowState.Maximized;
            }
            if (e.Control && e.KeyCode == System.Windows.Forms.Keys.D2)
            {
                screen2.WindowState = FormWindowState.Normal;
                screen2.Left = (Screen.PrimaryScreen.Bounds.Width + 1);
                screen2.ControlBox = false;
                screen2.WindowState = FormWindowState.Maximized;
            }
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Escape:
                    Close();
                    break;
                case System.Windows.Forms.Keys.F1:
                    if (helpWindow.Visible == false)
                    {
                        ontop = 1;
                        screen2.TopMost = true;
                        helpWindow.Visible = true;
                        helpWindow.Top = this.Top;
                        helpWindow.Height = this.Height;
                        helpWindow.Left = (this.Location.X + this.Width);
                    }
                    else
                    {
                        helpWindow.Visible = false;
                    }
                    break;
                case System.Windows.Forms.Keys.H:
                    if (ontop == 0)
                    {
                        ontop = 1;
                        screen2.TopMost = true;
                    }
                    else
                    {
                        ontop = 0;
                        screen2.TopMost = true;
                        helpWindow.Visible = false;
                    }
                    break;
                case System.Windows.Forms.Keys.L:
                    if (loaded == 1)
                    {
                        alignment = -1.0f;
                        textLine = textLineL;
                        alignText();
                    }
                    break;
                case System.Windows.Forms.Keys.C:
                    if (loaded == 1)
                    {
                        alignment = 0.0f;
                        textLine = textLineC;
                        alignText();
                    }
                    break;
                case System.Windows.Forms.Keys.Z:
                    if (loaded == 1)
                    {
                        if (scrollVal - 1 >= 0)
                        {
                            scrollVal = scrollVal - 1;
                            scrollUpDown();
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.X:
                    if (loaded == 1)
                    {
                        if (scrollVal + 1 < endline / 8)
                        {
                            scrollVal = scrollVal + 1;
                            scrollUpDown();
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.Left:
                    if (loaded == 1)
                    {
                        if (scroll > 0)
                            scroll = scroll - 0.0005f;
                    }
                    break;
                case System.Windows.Forms.Keys.R:
                    if (loaded == 1)
                    {
                        alignment = 1.0f;
                        textLine = textLineR;
                        alignText();
                    }
                    break;

                case System.Windows.Forms.Keys.Right:
                    if (loaded == 1)
                    {
                        scroll = scroll + 0.0005f;
                    }
                    break;
                case System.Windows.Forms.Keys.Up:
                    if (loaded == 1)
                    {
                        direction = 0;
                        toggle = 1;
                        toggleDirection = direction;

                    }
                    break;
                case System.Windows.Forms.Keys.Down:
                    if (loaded == 1)
                    {
                        direction = 1;
                        toggle = 1;
                        toggleDirection = direction;
                    }
                    break;
                case System.Windows.Forms.Keys.Space:
                    if (loaded == 1)
                    {
                        // Same pause logic as the control window: toggle -1 saves the direction
                        // and stops, and toggle 1 restores it.
                        toggle = toggle * (-1);

                        if (toggle == -1)
                        {
                            toggleDirection = direction;
                            direction = -1;
                        }
                        else
                        {
                            direction = toggleDirection;
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.F:
                    if (loaded == 1)
                    {
                        flip = -flip;
                        if (flip == 1)
                        {
                            Text = "DP - " + theFileName + " - " + line + " - Mirror | f1 = help";
                        }
                        else
                        {
                            Text = "DP - " + theFileName + " - " + line + " - Normal | f1 = help";
                        }
                    }
                    break;
                case System.Windows.Forms.Keys.I:
                    if (loaded == 1)
                    { 
                        invert = -invert;
                        if (invert == 1)
                        {
                            textMaterial.AmbientColor = textMaterial.DiffuseColor = new ColorValue(255, 255, 255, 255);
                            backColor = Color.Black;
                        }
                        else
                        {
                            textMaterial.AmbientColor = textMaterial.DiffuseColor = new ColorValue(0, 0, 0, 255);
                            backColor = Color.White;
                        }
                    }
                    break;
                case Keys.O:
                    // Opening from the prompt window runs the same sequence: stop, open with ontop
                    // cleared, parse, then reset to row 0.
                    direction = -1;
                    ontop = 0;
                    Open();
                    ontop = 1;
                    parseString();
                    resetFile();
                    break;
                default:
                    break;
            }
        }
    }
}
