// Stands in for the Unity scene's four GUISkin assets (LowResSmallerScreen ... HighResBiggerScreen): the built-in styles
// and the custom styles at the indexes GUIView's ...StyleIndex constants use, with blank art.
using System.Collections.Generic;
using UnityEngine;

namespace PlayerStandIn
{
    public static class GUISkins
    {
        // customStyles index -> name, as scripts/GUIView.cs, scripts/GUIStyleID.cs and scripts/Core/GUIMaker.cs give them;
        // the styles looked up only by name fill the free indexes.
        static readonly string[] CustomStyleNames =
        {
            "boxtoolbar",                           // 0
            "boxtoolbarleft",                       // 1
            "buttonfontawesometransparenttoolbar",  // 2
            "buttonnominuspressed",                 // 3
            "boxtoolbarright",                      // 4
            "boxtoolbartransparent",                // 5
            "labeldebuglog",                        // 6
            "buttonbackarrow",                      // 7
            "boxlogo",                              // 8
            "labelrightaligned",                    // 9
            "labelhuge",                            // 10
            "buttondebuglog",                       // 11
            "boxgridline",                          // 12
            "labelerrorunderneath",                 // 13
            "buttonpagelabel",                      // 14
            "labelleftaligned",                     // 15
            "buttonimage",                          // 16
            "labelcentredwordwrapped",              // 17
            "labelnotificationindicator",           // 18
            "labeltoolbartitle",                    // 19
            "buttonpopoverminus",                   // 20
            "buttongoogleplus",                     // 21
            "buttonpopoverminuspressed",            // 22
            "buttontoolbartext",                    // 23
            "labellink",                            // 24
            "labelpagebuttonsymbol",                // 25
            "boxtopshadow",                         // 26
            "boxleftshadow",                        // 27
            "buttonpagetext",                       // 28
            "labellinkheaderfooter",                // 29
            "boxrightshadow",                       // 30
            "boxalertdialog",                       // 31
            "custom32",                             // 32
            "labelthumbnailname",                   // 33
            "custom34",                             // 34
            "buttonfontawesome",                    // 35
            "custom36",                             // 36
            "custom37",                             // 37
            "custom38",                             // 38
            "labeltoolbarfontsquarebold",           // 39
            "labelcustomfont",                      // 40
        };

        // A skin named after the scene field; high-resolution and bigger-screen skins have bigger type.
        public static GUISkin Make(string skinName)
        {
            int fontSize = skinName.StartsWith("HighRes") ? 28 : 14;
            if (skinName.EndsWith("BiggerScreen")) fontSize += fontSize / 2;
            int pad = fontSize / 3;
            GUISkin skin = new GUISkin { name = skinName };
            foreach (GUIStyle builtIn in new[] { skin.box, skin.label, skin.textField, skin.button, skin.toggle })
                builtIn.fontSize = fontSize;
            List<GUIStyle> custom = new List<GUIStyle>();
            foreach (string name in CustomStyleNames)
            {
                GUIStyle style = new GUIStyle { name = name, fontSize = fontSize };
                if (name.StartsWith("button") || name.StartsWith("box")) style.padding = new RectOffset(pad, pad, pad, pad);
                if (name.Contains("wordwrapped") || name == "labelerrorunderneath" || name == "labelleftaligned") style.wordWrap = true;
                if (name == "labelhuge") style.fontSize = fontSize * 2;
                custom.Add(style);
            }
            skin.customStyles = custom.ToArray();
            return skin;
        }
    }
}
