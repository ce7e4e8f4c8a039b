//+------------------------------------------------------------------+
//| stdlib.mqh - error description library (stand-in include)        |
//+------------------------------------------------------------------+
#import "stdlib.ex4"
string ErrorDescription(int error_code);
#import
