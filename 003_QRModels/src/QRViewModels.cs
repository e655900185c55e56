/*
 * Holds the style choices for displayed content: the color, font size, style and MCQ color class
 * names, each with a default class name.
 */
using System.Runtime.CompilerServices;

using ObvoRio;
using ObvoRio.Infrastructure;
using QRTypes;
using ObvoRio.ViewModels;

namespace QRModels.ViewModels
{
    public class ContentStyleOptions 
    {
        public string colorClass { get; set; } = "color-default";
        public string fontSize { get; set; } = "font-normal";
        public string styleClass { get; set; } = "roboto";
        public string colorClassMcq { get; set; } = "color-default-mcq";
    }

}
