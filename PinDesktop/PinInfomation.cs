/*
 * Record of one composed image: when it was made and every picture placement on it.
 */
using System;
using System.Collections.Generic;


namespace PinDesktop
{
    public class PinInfomation
    {
        public DateTime Version{get;set;}
        public List<ImageDescription> PinImages{get;set;}

    }
}
