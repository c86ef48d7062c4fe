namespace SmartFoxClientAPI { public class SmartFoxClient { } }
