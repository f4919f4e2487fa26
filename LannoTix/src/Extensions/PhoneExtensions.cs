/*
 * Adds a phone string to a PhoneNumber list after normalising it with ToPhone. Blank, overlong,
 * duplicate and too-short input is skipped. The new entry is typed Mobile by French mobile
 * prefixes, Main when the list is still empty, and Other otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Models.Db;
using Mobile.Core.Extensions;

namespace LannoTix.Extensions
{
    public static class PhoneExtensions
    {
        public static void AddPhoneNumberWithType(this IList<PhoneNumber> phoneNumbers, string phone)
        {
            // The length limit applies to the raw input, before normalising.
            if (string.IsNullOrWhiteSpace(phone) || phone.Length >= 21)
            {
                return;
            }
            
            var convertedPhone = phone.ToPhone();
            // Both sides are normalised, so two spellings that normalise alike count as a
            // duplicate.
            var alreadyExit = phoneNumbers.Any(x => x.Phone.ToPhone() == convertedPhone);
            if (alreadyExit)
            {
                return;
            }
            
            phone = phone.ToPhone();

            PhoneNumberType phoneType;
            // Mobile takes priority, so a first number "0612..." becomes Mobile and no Main is
            // set.
            if (phone.StartsWith("06")
                || phone.StartsWith("07")
                || phone.StartsWith("336")
                || phone.StartsWith("337")
                || phone.StartsWith("+336")
                || phone.StartsWith("+337")
                || phone.StartsWith("00336")
                || phone.StartsWith("00337"))
            {
                phoneType = PhoneNumberType.Mobile;
            }
            else if (!phoneNumbers.Any())
            {
                phoneType = PhoneNumberType.Main;
            }
            else
            {
                phoneType = PhoneNumberType.Other;
            }

            // This check runs on the normalised value, so input that shrinks to two characters or
            // fewer is dropped.
            if (phone.Length <= 2)
            {
                return;
            }

            phoneNumbers.Add(new PhoneNumber
            {
                Phone = phone,
                PhoneNumberType = phoneType,
            });
        }
    }
}
