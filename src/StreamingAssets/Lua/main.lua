-- The Lua main script: Starter calls Main(splash) at the end of the start chain.
function Main(splash)
    print("Lua Main: started, version check 1.0.0 >= 0.9.0 is " .. tostring(Framework.Version.CompareVersion("1.0.0", "0.9.0")))
end
