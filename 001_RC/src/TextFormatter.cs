/*
 * Static helpers that turn numbers, currency amounts, time spans and colours into display strings,
 * with suffixes and time patterns taken from TextPresets. Numbers use the current culture's N0
 * output with commas turned into spaces. The time helpers pick which units to show from the span's
 * components.
 */
using System;
using System.Globalization;
using RC.Currency;
using UnityEngine;

public static class TextFormatter
{
  public static string FormatNumber( this int number )
  {
    // With a culture that groups by commas, 1234567 becomes 1,234,567 and then 1 234 567.
    string result = number.ToString( "N0" );
    return result.Replace( ',', ' ' );
  }

  public static float ConvertStringToFloat( string inputString )
  {
    // Commas become dots and parsing is culture invariant, so 3,5 and 3.5 both give 3.5;
    // unparseable text throws.
    return float.Parse( inputString.Replace( ',', '.' ), CultureInfo.InvariantCulture );
  }

  public static string FormatCoins( int number )
  {
    string result = number.ToString( "N0" );
    return result.Replace( ',', ' ' ) + TextPresets.COINS;
  }

  public static string FormatCurrency( CurrencyItem currency )
  {
    return FormatCurrency( currency.Money, currency.CurrencyType );
  }
  public static string FormatCurrency( int money, CurrencyType currencyType )
  {
    // The sign is dropped, so -1500 formats like 1500. Types other than coins and crystals get no
    // suffix.
    money = Math.Abs( money );

    string text = FormatNumber( money );
    switch( currencyType )
    {
      case CurrencyType.COINS:
        text += TextPresets.COINS;
        break;
      case CurrencyType.CRYSTALS:
        text += TextPresets.CRYSTALS;
        break;
    }

    return text;
  }
  public static string FormatType( CurrencyType currencyType )
  {
    // Empty for any other currency type.
    string type = string.Empty;
    switch( currencyType )
    {
      case CurrencyType.COINS:
        type = TextPresets.COINS;
        break;
      case CurrencyType.CRYSTALS:
        type = TextPresets.CRYSTALS;
        break;
    }

    return type;
  }

  public static string FormatTimeForSpecailEvent( TimeSpan time )
  {
    return FormatTimeHhmmss( time );
  }

  public static string FormatTimeHhmmss( float time )
  {
    return FormatTimeHhmmss( TimeSpan.FromSeconds( time ) );
  }

  public static string FormatTimeHhmmss( TimeSpan time )
  {
    // Shows the two largest units, starting from the first non-zero one: 90 s gives minutes 1 and
    // seconds 30, and 3 days 5 hours gives days and hours. Under a minute, only seconds are shown.
    if( time.Days == 0 )
    {
      if( time.Hours == 0 )
      {
        if( time.Minutes == 0 )
        {
          return string.Format( TextPresets.text_formatter_just_seconds, time.Seconds );
        }
        else
        {
          return string.Format( TextPresets.text_formatter_minut_seconds, time.Minutes, time.Seconds );
        }
      }
      else
      {
        return string.Format( TextPresets.text_formatter_hour_minutes, time.Hours, time.Minutes );
      }
    }
    else
    {
      return string.Format( TextPresets.text_formatter_day_hours, time.Days, time.Hours );
    }
  }

  public static string FormatTimeForStopwatcher( this double time )
  {
    TimeSpan span = TimeSpan.FromSeconds( time );

    if( span.Minutes == 0 )
    {
      // Milliseconds / 100 is tenths of a second: 65.37 s gives minutes 1, seconds 5 and tenths 3.
      return string.Format( TextPresets.text_formatter_stopwatcher_seconds, span.Seconds, span.Milliseconds / 100 );
    }
    else
    {
      return string.Format( TextPresets.text_formatter_stopwatcher_minutes, span.Minutes, span.Seconds, span.Milliseconds / 100 );
    }
  }

  public static string FormatColorToHex( Color32 color )
  {
    // Two upper-case hex digits per channel in RGBA order: (255, 0, 128, 255) gives FF0080FF.
    return color.r.ToString( "X2" ) + color.g.ToString( "X2" ) + color.b.ToString( "X2" ) + color.a.ToString( "X2" );
  }
}
