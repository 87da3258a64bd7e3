/*
 * Holds clipboard state as plain properties: a text, a number, a cut flag and a list of strings to
 * move. Only MoveItems is created by the constructor, and it starts empty, so Text stays null and
 * Num stays zero until they are set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DroidManager
{
    class clipBoard
    {
        String text;
        int num;
        bool docut;
        List<string> moveItems;

        public String Text { get { return text; } set { text = value; } }
        public int Num { get { return num; } set { num = value; } }
        public bool DoCut { get { return docut; } set { docut = value; } }
        public List<string> MoveItems { get { return moveItems; } set { moveItems = value; } }


        public clipBoard()
        {
            this.MoveItems=new List<string>();
        }
    
    }
}
