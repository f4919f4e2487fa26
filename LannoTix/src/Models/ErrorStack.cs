/*
 * Declares ErrorStack, which holds a constant file name string and offers Add, taking an
 * Exception, plus Save and Clear.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LannoTix.Models
{
    public class ErrorStack
    {

        const string Filename = "error.dat";

        public void Add(Exception ex)
        {

        }

        public void Save()
        {

        }

        public void Clear()
        {

        }
    }
}
