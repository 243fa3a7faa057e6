/*
 * Holds a block of settings as strings, mostly plain get/set pairs, plus a few read-only views
 * that turn the price, discount and free-mode strings into numbers or a flag. The numeric views
 * parse again on every read and fall back to 0. IsFree first checks a channel list and then tests
 * one bit of a binary mask.
 */
using System;
using UnityEngine;

namespace com.SoltaTra.Model
{
    public class Basics
    {
        /// <summary>
        /// Single-bit values to test against the number parsed from Free as binary; IsFree only
        /// tests Free_Android.
        /// </summary>
        internal const int Free_IPHONE = 1;
        internal const int Free_TV = 2;
        internal const int Free_Android = 4;
        
        private int points;
        /// <summary>
        /// String fields start empty rather than null, so their getters return non-null until a
        /// caller assigns null.
        /// </summary>
        private string flag = string.Empty;
        private string musicFlag = string.Empty; //是否开启游戏背景
        private string latestVersion = string.Empty;
        private string releaseNotes = string.Empty;
        private string link = string.Empty;
        private string purchaseURL = string.Empty;
        private string purchaseNotes = String.Empty;
        private string awardPointsNotes = String.Empty;
        private string discountRate = String.Empty;
        private string chapterPrice = String.Empty;
        private string gamePrice = String.Empty;

        private string smsURL = String.Empty;

        public string Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        public int Points
        {
            get { return points; }
            set { points = value; }
        }

        public string MusicFlag
        {
            get { return musicFlag; }
            set { musicFlag = value; }
        }

        public string LatestVersion
        {
            get { return latestVersion; }
            set { latestVersion = value; }
        }

        public string ReleaseNotes
        {
            get { return releaseNotes; }
            set { releaseNotes = value; }
        }

        public string Link
        {
            get { return link; }
            set { link = value; }
        }

        public string PurchaseURL
        {
            get { return purchaseURL; }
            set { purchaseURL = value; }
        }

        public string PurchaseNotes
        {
            get { return purchaseNotes; }
            set { purchaseNotes = value; }
        }

        public string AwardPointsNotes
        {
            get { return awardPointsNotes; }
            set { awardPointsNotes = value; }
        }

        public string DiscountRate
        {
            get { return discountRate; }
            set { discountRate = value; }
        }

        internal int DiscountRateInt
        {
            get { 
                int rate;
                // The result of TryParse is ignored and rate stays 0 on failure, so "15" gives 15
                // while "", null, "abc" or "1.5" all give 0.
                int.TryParse(discountRate, out rate);
                return rate;
            }
        }

        public string ChapterPrice
        {
            get { return chapterPrice; }
            set { chapterPrice = value; }
        }

        internal int ChapterPriceInt
        {
            get
            {
                int price;
                // As with DiscountRateInt, a missing or non-integer chapterPrice reads as 0
                // instead of throwing.
                int.TryParse(chapterPrice, out price);
                return price;
            }
        }

        public string GamePrice
        {
            get { return gamePrice; }
            set { gamePrice = value; }
        }

        internal int GamePriceInt
        {
            get
            {
                int price;
                // A missing or non-integer gamePrice reads as 0, so callers cannot tell a free
                // game from a bad value.
                int.TryParse(gamePrice, out price);
                return price;
            }
        }

        public string SmsURL
        {
            get { return smsURL; }
            set { smsURL = value; }
        }


        /// <summary>
        /// Unlike the backing fields above, Free has no initializer and starts null.
        /// </summary>
        public string Free { get; set; }

        /// <summary>
        /// 是否全免费
        /// </summary>
        internal bool IsFree
        {
            get
            {
                // string.Contains does a substring match, so Source only has to appear somewhere
                // inside the FreeChannels text; on a match, Free is never parsed.
                if (this.FreeChannels.Contains(ConfigHelper.Source))
                    return true;

                // Free is read in base 2, so "101" gives 5 and 5 & 4 == 4 returns true, while
                // "011" gives 3 and returns false; digits other than 0 and 1 make Convert throw
                // FormatException.
                int free = System.Convert.ToInt32(this.Free, 2);
                return (free & Basics.Free_Android) == Basics.Free_Android;
            }
        }

        public string FreeChannels
        {
            get
            {
                return freeChannels;
            }
            set
            {
                freeChannels = value;
            }
        }

        private string freeChannels = string.Empty;

        public string SocShare
        {
            get
            {
                return socShare;
            }
            set
            {
                socShare = value;
            }
        }

        private string socShare = String.Empty;

        public string QRCode
        {
            get
            {
                return qrcode;
            }
            set
            {
                qrcode = value;
            }
        }

        private string qrcode = String.Empty;
    }
}
