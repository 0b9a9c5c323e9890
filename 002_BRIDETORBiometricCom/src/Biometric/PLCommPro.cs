using System;
using System.Runtime.InteropServices;

namespace BRIDETOR.BiometricCom.Biometric
{
    /// <summary>
    /// Return codes of the plcommpro functions; 0 is success and every failure is negative.
    /// </summary>
    public enum PLCErrorCode
    {
	    pecOK                         =  0,  //Operation performed successfully
	    pecCommandNotSendSuccessfully = -1,  //Fail to send command
	    pecCommandHasNoResponse       = -2,  //No response
	    pecNotEnoughBuffer            = -3,  //Insufficient buffer
	    pecDecompressionFails         = -4,  //Fail to decompress
	    pecReadLengthIncorrect        = -5,  //Wrong returned data length
	    pecInconsistentDecompLength   = -6,  //Inconsistent decompress length
	    pecCommandIsRepeated          = -7,  //Repeated command
	    pecConnectionNotAuthorized    = -8,  //Unauthorized connection (invalid connection parameter)
	    pecDataCRCFailure             = -9,  //Error in CRC check
	    pecCannotResolveData          = -10, //Fail to parse data
	    pecDataParameterError         = -11, //Parameter error
	    pecCommandNotExecutedCorrectly= -12, //Cannot execute command correctly
	    pecCommandNotAvailable        = -13, //Command is not supported
	    pecCommPasswordNotCorrect     = -14, //Communication password is incorrect 
	    pecFailToWriteFile            = -15, //Fail to write file
	    pecFailToReadFile             = -16, //Fail to read file
	    pecFileDoesNotExist           = -17, //File is not existed
		pecUnknownError               = -99, //Unknown Error
		pecTableStructureDoesNotExist = -100,//Table structure is not existed
		pecConditionFieldDoesNotExist = -101,//Condition name is not existed
		pecInconsistentTotalFieldNumber=-102,//Inconsistent number of fields
		pecInconsistentFieldSequence  =-103, //Inconsistent sequence of fields
		pecRealtimeEventDataError     =-104, //Error in real-time event data
		pecDataErrorDuringDataResolution=-105,//Structural error in data resolution
		pecDataOverflow               =-106, //Data overflow
		pecFailToGetTableStructure    =-107, //Fail to get table structure
		pecInvalidOptions             =-108, //Invalid options 
		pecBufferTooSmall             =-112, //The buffer is too small to contain the return data
		pecLoadLibraryFailure         =-201, //Fail to load library
	    pecFailToInvokeInterface      =-202, //Fail to invoke interface
	    pecInitCommFail               =-203, //Fail to open port
	    pecSerialIfcFail              =-206, //Error when operating serial port
		pecTCPIPVersionError          =-301, //Incorrect WINSOCK library
		pecIncorrectVersionNumber     =-302, //Incorrect version number of WINSOCK library
		pecFailToGetProtocolType      =-303, //Fail to get protocol type
		pecInvalidSocket              =-304, //Unavailable socket handle alue
		pecSocketError                =-305, //WINSOCK function failure
		pecHostError                  =-306, //Fail to get domain name
		pecConnectionAttemptFailed    =-307  //Connection request failed
    }

    /// <summary>
    /// Raw imports from plcommpro.dll; string parameters use the default ANSI marshalling.
    /// </summary>
    internal static class PLCommPro
    {
        [DllImport("plcommpro.dll")]
        public static extern int SearchDevice(string commType, string address, ref byte buffer);

        [DllImport("plcommpro.dll")]
        public static extern IntPtr Connect(string parameters);

        [DllImport("plcommpro.dll")]
        public static extern IntPtr Disconnect(IntPtr h);

        /// <summary>
        /// Gives the error code of the last failed call, such as a failed Connect.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern int PullLastError();

        [DllImport("plcommpro.dll")]
        public static extern int GetDeviceDataCount(IntPtr handle, string tableName, string filter, string options);

        /// <summary>
        /// Fills the caller's byte buffer with the rows of a table; bufferSize must not exceed the
        /// real buffer length, since the library writes up to it.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern int GetDeviceData(IntPtr handle, ref byte buffer, int bufferSize, string tableName, string fields, string filter, string options);

        /// <summary>
        /// data holds the rows to write as text for the named table.
        /// </summary>
        [DllImport("plcommpro.dll")]
        public static extern int SetDeviceData(IntPtr handle, string tableName, string data, string options);

        [DllImport("plcommpro.dll")]
        public static extern int DeleteDeviceData(IntPtr handle, string tableName, string data, string options);
    }
}
