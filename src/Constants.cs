/*
 * Holds the store-review and more-apps link strings as compile-time constants.
 */
using UnityEngine;

public class Constants
{
    public const string REVIEW_URL = "https://play.google.com/store/apps/details?id=com.scarce.shootout";
    public const string MOREAPPS_URL = "https://www.moreapps.example";
}
